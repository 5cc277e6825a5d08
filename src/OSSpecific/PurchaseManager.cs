/*
 * Wraps a billing connection held in one static field. Initialize must run first, because
 * HasPurchased and RequestPurchase use the field without a null check. CloseConnection skips the
 * disconnect if no connection was made.
 */
using Android.App;
using Android.Content;
using Android.Vending.Billing;
using Microsoft.Xna.Framework;

namespace DeadEnd.OSSpecific
{
    /// <summary>
    /// Joins the game to the store's billing service for the one product it sells: the full game.
    /// </summary>
    public static class PurchaseManager
    {
        private const string FullGameProductId = "deadend.fullgame";
        private const int PurchaseRequestCode = 10001;

        private static BillingService billingService;

        public static void Initialize()
        {
            billingService = BillingService.Connect(Game.Activity);
        }

        public static bool HasPurchased()
        {
            return billingService.IsOwned(FullGameProductId);
        }

        public static void RequestPurchase()
        {
            billingService.LaunchPurchaseFlow(Game.Activity, FullGameProductId, PurchaseRequestCode);
        }

        public static void PurchaseResult(int requestCode, Result resultCode, Intent data)
        {
            // Only a successful result of this class's own request updates the game. Ownership is
            // then asked of the billing service again instead of being read from data.
            if (requestCode == PurchaseRequestCode && resultCode == Result.Ok)
            {
                DeadEndGame.IsFullGame = HasPurchased();
            }
        }

        public static void CloseConnection()
        {
            if (billingService != null)
                billingService.Disconnect();
        }
    }
}
