// Stands in for the backend SDK's store (billing). There is no store here: nothing is bought, so
// the no-ads product answers unpaid unless a test's own call sets it.
using Core.Utils;

namespace Kanga.Market
{
    public class ProductManager : MonoSingleton<ProductManager>
    {
        private bool m_noAdsPurchased;

        public bool HasPurchasedNoAds()
        {
            return m_noAdsPurchased;
        }

        /// <summary>
        /// For tests only: visible to the test assembly alone, nothing in the game calls it.
        /// </summary>
        internal void SetNoAdsPurchasedForTest(bool purchased)
        {
            m_noAdsPurchased = purchased;
        }
    }
}
