using UnityEngine;

namespace UI
{
	/// <summary>
	/// Counts the requests that are waiting for an answer while the spinner shows.
	/// </summary>
	public class LoadingSpinnerWidget : MonoBehaviour
	{
		private int m_pendingRequests = 0;

		public void RequestSent()
		{
			m_pendingRequests++;
		}

		/// <summary>
		/// Returns whether no request is left waiting.
		/// </summary>
		public bool RequestReceived()
		{
			if (m_pendingRequests > 0)
			{
				m_pendingRequests--;
			}
			return m_pendingRequests == 0;
		}
	}
}
