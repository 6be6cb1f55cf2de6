using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// One live instance per type. Instance finds the live one in the scene or creates a new
    /// GameObject with the component; Init runs once per instance, from Awake or from Instance,
    /// whichever comes first. A destroyed instance compares equal to null, so the next Instance
    /// finds or creates a fresh one.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;

        private bool m_initialised = false;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    s_instance.InitOnce();
                }
                return s_instance;
            }
        }

        protected virtual void Awake()
        {
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
            // A second copy of the type is left alone and does not take over the instance.
            if (s_instance == this)
            {
                InitOnce();
            }
        }

        /// <summary>
        /// Set-up of the subclass, run once before the instance is first used.
        /// </summary>
        protected virtual void Init()
        { }

        private void InitOnce()
        {
            if (!m_initialised)
            {
                m_initialised = true;
                Init();
            }
        }
    }
}
