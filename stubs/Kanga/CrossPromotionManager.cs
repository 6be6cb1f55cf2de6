// Stands in for the backend SDK's cross-promotion service: it has no promotion to show anywhere.
using Core.Utils;

namespace Kanga
{
    public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
    {
        public bool CanShowCrossPromotionAtLocation(CrossPromotionLocations location)
        {
            // No promotion is configured for any location.
            return false;
        }
    }
}
