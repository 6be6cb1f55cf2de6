using System.Collections.Generic;
using UI;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Base of the popups. Every popup that has woken up is known until it is destroyed, however
    /// it was created, so IsTherePopupActive sees popups placed in screens as well.
    /// </summary>
    public class PopupBase : BaseBehaviour
    {
        private static readonly List<PopupBase> s_popups = new List<PopupBase>();

        /// <summary>
        /// Loads the popup prefab at the Resources path and creates it on top of the parent's
        /// children, or of the screen canvas when no parent is given.
        /// </summary>
        public static T ShowPopup<T>(string prefabPath, Transform parent = null) where T : PopupBase
        {
            GameObject prefab = Resources.Load(prefabPath) as GameObject;
            if (parent == null)
            {
                parent = MonoSingleton<ScreenManager>.Instance.GetCanvas().transform;
            }
            GameObject popup = Instantiate(prefab, parent);
            popup.transform.SetAsLastSibling();
            return popup.GetComponent<T>();
        }

        public static bool IsTherePopupActive()
        {
            foreach (PopupBase popup in s_popups)
            {
                if (popup != null && popup.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Awake()
        {
            base.Awake();
            s_popups.Add(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            s_popups.Remove(this);
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
