// Stands in for the cross-promotion module (promotions of other games): there is nothing to show,
// so its views hide themselves and the boot interstitial never appears.
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

public enum CrossPromotionLocations
{
    FEATURED,
    AMBIENT
}

/// <summary>
/// A view that shows a promotion at a location of a screen.
/// </summary>
public class CrossPromotionAmbient : MonoBehaviour
{
    public void Init(CrossPromotionLocations location, string locationName, List<CrossPromotion.VisualDependency> dependencies = null)
    {
        // No promotion to show at any location: the view stays hidden and the visuals it depends
        // on keep their state.
        gameObject.SetActive(MonoSingleton<Kanga.CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(location));
    }
}

namespace CrossPromotion
{
    /// <summary>
    /// A screen object whose visibility a shown promotion sets (visible: its state while shown).
    /// </summary>
    public class VisualDependency
    {
        public readonly bool visible;
        public readonly GameObject target;

        public VisualDependency(bool visible, GameObject target)
        {
            this.visible = visible;
            this.target = target;
        }
    }

    public static class CrossPromotionInterstitialPopup
    {
        /// <summary>
        /// Would show a full-screen promotion at boot; there is none to show.
        /// </summary>
        public static void TryShowBootPromotionInterstitial()
        {
            if (!MonoSingleton<Kanga.CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURED))
            {
                return;
            }
        }
    }
}
