// Stand-in for Unity IAP (UnityEngine.Purchasing): initialization and the store behind it, which takes no payment.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialization answers on the next frame: with no products configured it fails
    /// (NoProductsAvailable), else it succeeds and every configured product is offered, without a
    /// price. A purchase is never paid: it fails (PurchasingUnavailable) on the next frame, unless a
    /// test itself sets <see cref="StandInStore.paysPurchases"/>.
    /// </summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.products.ToArray();
            EngineLoop.Post(() =>
            {
                if (definitions.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var products = definitions.Select(d => new Product(d, new ProductMetadata(string.Empty, d.id, string.Empty, string.Empty, 0m)));
                var controller = new StandInStore(listener, new ProductCollection(products));
                listener.OnInitialized(controller, controller);
            });
        }
    }

    /// <summary>The store the stand-in hands out: no billing service, so no purchase is paid.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>
        /// False: every purchase fails unpaid. Only a test's own call sets it true, and then a
        /// purchase goes through with a stand-in receipt.
        /// </summary>
        public static bool paysPurchases;

        readonly IStoreListener _listener;
        int _transactions;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

        public void InitiatePurchase(Product product)
        {
            EngineLoop.Post(() =>
            {
                if (product == null || !product.availableToPurchase)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!paysPurchases)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                product.transactionID = "standin." + (++_transactions);
                product.receipt = JsonUtility.ToJson(new StandInReceipt { Store = "StandIn", TransactionID = product.transactionID, Payload = string.Empty });
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension { return default(T); }

        [Serializable]
        class StandInReceipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }
    }
}
