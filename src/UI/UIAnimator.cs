using System;
using System.Collections;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Plays the animator's states by name and calls back when the animation has finished. The
	/// engine plays no animation, so an animation lasts until the next frame.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class UIAnimator : MonoBehaviour
	{
		private string m_currentAnimation;
		private Coroutine m_finishRoutine;

		/// <summary>
		/// Starts the state at the normalised time. With restart false, a state that is already
		/// the current one is left playing. A new animation drops the callback of the one it
		/// interrupts; an inactive animator plays nothing and never calls back.
		/// </summary>
		public void PlayAnimation(string animName, Action onFinished = null, float normalizedTime = 0.0f, bool restart = true)
		{
			if (!restart && animName == m_currentAnimation)
			{
				return;
			}
			m_currentAnimation = animName;
			GetComponent<Animator>().Play(animName, -1, normalizedTime);

			if (m_finishRoutine != null)
			{
				StopCoroutine(m_finishRoutine);
				m_finishRoutine = null;
			}
			if (onFinished != null && isActiveAndEnabled)
			{
				m_finishRoutine = StartCoroutine(FinishAnimation(onFinished));
			}
		}

		private IEnumerator FinishAnimation(Action onFinished)
		{
			yield return null;
			m_finishRoutine = null;
			onFinished();
		}
	}
}
