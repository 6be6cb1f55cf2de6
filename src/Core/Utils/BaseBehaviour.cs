using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Base of the game's behaviours: the engine messages as overridable methods, and Invoke /
    /// CancelInvoke that take a method instead of its name. The delay runs on scaled time.
    /// </summary>
    public class BaseBehaviour : MonoBehaviour
    {
        private class PendingInvoke
        {
            public Action method;
            public Coroutine routine;
        }

        private readonly List<PendingInvoke> m_pendingInvokes = new List<PendingInvoke>();

        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void Update() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public void Invoke(Action method, float time)
        {
            PendingInvoke pending = new PendingInvoke { method = method };
            m_pendingInvokes.Add(pending);
            pending.routine = StartCoroutine(InvokeAfter(pending, time));
        }

        /// <summary>
        /// Cancels every pending Invoke of the method on this behaviour.
        /// </summary>
        public void CancelInvoke(Action method)
        {
            for (int i = m_pendingInvokes.Count - 1; i >= 0; i--)
            {
                if (m_pendingInvokes[i].method == method)
                {
                    if (m_pendingInvokes[i].routine != null)
                    {
                        StopCoroutine(m_pendingInvokes[i].routine);
                    }
                    m_pendingInvokes.RemoveAt(i);
                }
            }
        }

        private IEnumerator InvokeAfter(PendingInvoke pending, float time)
        {
            yield return new WaitForSeconds(time);
            m_pendingInvokes.Remove(pending);
            pending.method();
        }
    }
}
