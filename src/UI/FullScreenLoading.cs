/*
 * Keeps a loading spinner above all other UI while requests are outstanding. Awake loads the
 * spinner prefab from Resources, places one copy under the screen canvas and hides it. RequestSent
 * shows the spinner and moves it to the front. RequestReceived hides it only once the spinner
 * reports that no requests remain.
 */
using UnityEngine;

using Core.Utils;

namespace UI
{
	public class FullScreenLoading : MonoSingleton<FullScreenLoading>
	{
		private LoadingSpinnerWidget m_spinnerWidget;
	
		protected override void Init()
		{ }

		protected override void Awake()
		{
			base.Awake ();
			GameObject prefab = Resources.Load("Prefabs/LoadingSpinnerWidget") as GameObject;
			GameObject copy = Instantiate(prefab, ScreenManager.Instance.GetCanvas().transform);
			m_spinnerWidget = copy.GetComponent<LoadingSpinnerWidget>();
			m_spinnerWidget.gameObject.SetActive(false);
		}

		public void RequestSent()
		{
			m_spinnerWidget.gameObject.SetActive(true);
			m_spinnerWidget.RequestSent();
			m_spinnerWidget.transform.SetAsLastSibling(); // bring LoadingSpinnerWidget to the top of the hierarchy so it will appear above everything else on screen/canvas
		}

		public void RequestReceived()
		{
			bool noRequestsRemaining = m_spinnerWidget.RequestReceived();
			if (noRequestsRemaining)
			{
				m_spinnerWidget.gameObject.SetActive(false);
			}
		}

		public bool IsActive()
		{
			return m_spinnerWidget.gameObject.activeSelf;
		}
	}
}
