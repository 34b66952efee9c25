// Stand-in for Plugin.InAppBilling: the store connects and answers unpaid. It holds no purchases
// and a purchase returns nothing, unless a test itself calls ApproveNextPurchase; nothing of it is
// kept between starts.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.InAppBilling.Abstractions;
using StandIn;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase }

    public enum PurchaseState { Purchased }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
    }
}

namespace Plugin.InAppBilling
{
    public class InAppBillingImplementation : IInAppBilling
    {
        static readonly List<InAppBillingPurchase> owned = new();
        static bool approveNext;

        /// <summary>For a test only: the next purchase goes through.</summary>
        public static void ApproveNextPurchase() => approveNext = true;

        internal static void Reset() { owned.Clear(); approveNext = false; }

        public static void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>
        /// Always connects in this stub. The plugin returns false when the store's billing service
        /// can't be reached.
        /// </summary>
        public Task<bool> ConnectAsync(ItemType itemType)
        {
            Phone.Print("billing", "connected");
            return Task.FromResult(true);
        }

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(owned.ToList());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            InAppBillingPurchase result = null;
            if (approveNext)
            {
                approveNext = false;
                result = new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Purchased };
                owned.Add(result);
            }
            Phone.Print("billing", "purchase " + productId + (result == null ? ": not paid" : ": purchased"));
            return Task.FromResult(result);
        }
    }

    public static class CrossInAppBilling
    {
        static IInAppBilling current;
        public static IInAppBilling Current => current ??= new InAppBillingImplementation();
        public static bool IsSupported => true;
        public static void Dispose() => current = null;
    }
}
