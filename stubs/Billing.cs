// Stand-in for the store's billing service (Google Play billing), which cannot be had here. It
// answers unpaid: a purchase flow ends with Result.Canceled, and a product is owned only once a
// test's own call marks it so. It prints each request.
using System;
using System.Collections.Generic;

namespace Android.Vending.Billing
{
    public class BillingService
    {
        static readonly HashSet<string> owned = new HashSet<string>();

        public static BillingService Connect(Content.Context context)
        {
            Console.WriteLine("[billing] connect");
            return new BillingService();
        }

        // For tests only: the store now says the player owns this product.
        public static void MarkOwned(string productId)
        {
            owned.Add(productId);
        }

        public bool IsOwned(string productId)
        {
            Console.WriteLine("[billing] is " + productId + " owned: " + owned.Contains(productId));
            return owned.Contains(productId);
        }

        public void LaunchPurchaseFlow(App.Activity activity, string productId, int requestCode)
        {
            Console.WriteLine("[billing] purchase request " + productId);
            activity.DispatchActivityResult(requestCode, App.Result.Canceled, null);
        }

        public void Disconnect()
        {
            Console.WriteLine("[billing] disconnect");
        }
    }
}
