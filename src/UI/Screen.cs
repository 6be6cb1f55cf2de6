using Core.Audio;
using Core.Utils;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Base of the screens that ScreenManager creates from their prefabs under the canvas.
	/// </summary>
	public class Screen : BaseBehaviour
	{
		[SerializeField]
		protected UIAnimator m_uiAnimator;

		protected override void Awake()
		{
			base.Awake();
			if (m_uiAnimator == null)
			{
				m_uiAnimator = GetComponent<UIAnimator>();
			}
		}

		/// <summary>
		/// Plays a clip of the screen on the UI channel.
		/// </summary>
		public void PlayAudioClip(string clipName)
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(clipName, CHANNEL.UI);
		}
	}
}
