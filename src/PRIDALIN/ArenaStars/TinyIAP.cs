using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace PRIDALIN.ArenaStars {
    /// <summary>
    /// Base for Unity based In App Purchases
    /// </summary>
    public class TinyIAP : IStoreListener {
        #region Static Variables
        // a reference to the Purchasing manager itself
        private static IStoreController _storeController;

        // provides more specific messages as to why initialization failed.
        private static IExtensionProvider _extensionProvider;

        // reference to class instance
        private static TinyIAP _instance;

        // callback lambdas for different events
        private static Action _initializeCompleteCallback;
        private static Action<InitializationFailureReason> _initializeErrorCallback;
        private static Action<RewardData[]> _purchaseSuccessCallback;
        private static Action _purchaseSuccessPrePopupCallback;
        private static Action _purchaseFailedCallback;

        private static bool _queuePopup;
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize IAP and start initialization sequence, products have to be set up in the Unity IAP UI
        /// </summary>
        /// <param name="initializeCompleteCallback"></param>
        /// <param name="initializeErrorCallback"></param>
        public static void Initialize(Action initializeCompleteCallback, Action<InitializationFailureReason> initializeErrorCallback) {
            // One listener instance is kept. Calling Initialize again reuses it, replaces both
            // callbacks and starts Unity IAP initialization again.
            if (_instance == null) {
                _instance = new TinyIAP();
            }

            _initializeCompleteCallback = initializeCompleteCallback;
            _initializeErrorCallback = initializeErrorCallback;

            // create the builder
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // populate with all the catalog data (can be edited in UI in Services)
            ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();
            // Catalog products are added first, then the products from the shop defs.
            IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, catalog);

            // add individual products
            for (int i = 0; i < DefManager.shopDefsFile.starShardItems.Count; i++) {
                IAPStarShardItemDef product = DefManager.shopDefsFile.starShardItems[i];
                // Consumable lets the same item be bought any number of times.
                builder.AddProduct(product.identifier, ProductType.Consumable);
            }

            for (int i = 0; i < DefManager.shopDefsFile.packages.Count; i++) {
                IAPPackageDef product = DefManager.shopDefsFile.packages[i];
                builder.AddProduct(product.identifier, ProductType.Consumable);
            }

            // start full initialization
            UnityPurchasing.Initialize(_instance, builder);
        }

        /// <summary>
        /// Whether IAP has been initialized successfully
        /// </summary>
        /// <returns></returns>
        public static bool IsInitialized() {
            // Both are assigned only in OnInitialized, so this stays false until Unity IAP reports
            // success.
            return _storeController != null && _extensionProvider != null;
        }

        /// <summary>
        /// Returns the Unity IAP Product for a specific identifier
        /// Product includes metadata such as priceString, which should be used for UI display
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public static Product GetProduct(string identifier) {
            // _storeController is set only in OnInitialized, so call this only once IsInitialized
            // is true. WithID returns null for an unknown identifier.
            Product product = _storeController.products.WithID(identifier);

            return product;
        }

        /// <summary>
        /// Start the IAP purchasing process, if successful then do callbacks and queue popup
        /// If failed the relevant callback and popup is shown
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="queuePopup"></param>
        /// <param name="purchaseSuccessCallback"></param>
        /// <param name="purchaseSuccessPrePopupCallback"></param>
        /// <param name="purchaseFailedCallback"></param>
        public static void PurchaseIdentifier(string identifier, bool queuePopup, Action<RewardData[]> purchaseSuccessCallback, Action purchaseSuccessPrePopupCallback = null, Action purchaseFailedCallback = null) {
            // Only one set of callbacks is held. A new call replaces them, and PurchaseCallback or
            // OnPurchaseFailed then uses the latest set, whichever purchase the result belongs to.
            _purchaseSuccessCallback = purchaseSuccessCallback;
            _purchaseSuccessPrePopupCallback = purchaseSuccessPrePopupCallback;
            _purchaseFailedCallback = purchaseFailedCallback;
            _queuePopup = queuePopup;

            try {
                if (IsInitialized()) {
                    Product product = _storeController.products.WithID(identifier);
                    if (product != null && product.availableToPurchase) {
                        Debug.Log(string.Format("[IAPPurchases] Purchasing product (asychronously): '{0}'", product.definition.id));

                        // show the click shield and send off the request
                        ScreenOverlay.instance.ShowPurchasingClickShield(true);
                        // The shield stays up until PurchaseCallback or OnPurchaseFailed hides it.
                        _storeController.InitiatePurchase(product);
                    } else {
                        // On this path and the not-initialized path below, no callback fires, no
                        // popup is shown and the shield is never raised.
                        Debug.Log("[IAPPurchases] BuyProduct: Failed purchasing. Product is either not found or not available for purchase: identifier: " + identifier);
                    }
                } else {
                    Debug.Log("[IAPPurchases] BuyProduct Failed. Purchasing not initialized.");
                }
            } catch (Exception e) {
                // Exceptions are only logged. The caller's callbacks are not invoked.
                Debug.Log("[Services] Exception during purchase. " + e);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Process response from the verified purchase
        /// </summary>
        /// <param name="purchaseResult"></param>
        private static void PurchaseCallback(PurchaseResult purchaseResult) {
            // hide click shield after we recieved back purchase result
            ScreenOverlay.instance.ShowPurchasingClickShield(false);

            // A null result from the server is treated the same as a failed verification.
            if (purchaseResult == null || !purchaseResult.success) {
                // something is wrong
                var errorDialoqueContent = new PopupDialogueContent();
                errorDialoqueContent.title = TinyLoc.GetText("ui_iap_error_title");
                errorDialoqueContent.message = TinyLoc.GetText("ui_iap_error_body");
                errorDialoqueContent.buttonText = TinyLoc.GetText("ui_common_ok");
                var content = errorDialoqueContent;
                TinyUI.Queue<PopupDialogue>(true, content);

                _purchaseFailedCallback.SafeInvoke();
            } else {
                // purchase was success. 
                if (purchaseResult.purchaseData != null) {
                    // first update the player levels/xp etc
                    PlayerManager.UpdatePurchaseData(purchaseResult.purchaseData);
                }

                // Offers and packages are recorded after purchaseData and before the rewards are
                // processed.
                if (purchaseResult.offerData != null) {
                    // offer was available, update result
                    for (int k = 0; k < purchaseResult.offerData.Length; k++) {
                        PlayerManager.offerData.AddInst(purchaseResult.offerData[k], true);
                    }
                }

                if (purchaseResult.packageData != null) {
                    // package was purchased
                    // activate
                    for (int i = 0; i < purchaseResult.packageData.Length; i++) {
                        PlayerManager.packageData.AddInst(purchaseResult.packageData[i], true);
                    }
                }

                // then process all reward and update player data and show UI
                PlayerManager.ProcessRewardData(purchaseResult.rewardData);

                // purchase "successful" callback trigger: for example showing iap UI
                _purchaseSuccessPrePopupCallback.SafeInvoke();

                // purchase "successful" pop up dialoque
                var successDialoqueContent = new PopupDialogueContent();
                successDialoqueContent.title = TinyLoc.GetText("ui_iap_success_title");
                successDialoqueContent.message = TinyLoc.GetText("ui_iap_success_body");
                successDialoqueContent.buttonText = TinyLoc.GetText("ui_common_ok");
                // The success callback runs only when the player presses OK. Close button and
                // Escape are disabled below, so this button is the only way to dismiss the popup
                // and the callback always runs on dismissal.
                successDialoqueContent.buttonCallback = () => {
                    // purchase "successful" callback trigger: for example hiding iap UI
                    _purchaseSuccessCallback.SafeInvoke(purchaseResult.rewardData);
                };
                successDialoqueContent.showCloseButton = false;
                successDialoqueContent.canCloseWithEscape = false;
                var content = successDialoqueContent;
                // Queued popups wait their turn behind other UI; otherwise the popup is shown at
                // once.
                if (_queuePopup) {
                    TinyUI.Queue<PopupDialogue>(true, content);
                } else {
                    TinyUI.Show<PopupDialogue>(false, true, content);
                }
            }
        }
        #endregion

        #region IStoreLister
        /// <summary>
        /// Unity IAP initialization failure, provides reason
        /// </summary>
        /// <param name="error"></param>
        void IStoreListener.OnInitializeFailed(InitializationFailureReason error) {
            Debug.Log("[IAPPurchases] Failed to initialize, error: " + error);
            // Purchasing stays uninitialized after this, so PurchaseIdentifier only logs until
            // Initialize succeeds.
            _initializeErrorCallback.SafeInvoke(error);
        }

        /// <summary>
        /// Unity IAP successfully made purchase, should verify
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs args) {
            // A consumable product has been purchased by this user.
            Product purchasedProduct = args.purchasedProduct;

            // Debug.
            Debug.Log("HasReceipt: " + purchasedProduct.hasReceipt);
            Debug.Log("Receipt: " + purchasedProduct.receipt);
            Debug.Log("TransactionId: " + purchasedProduct.transactionID);
            Debug.Log(purchasedProduct.ToString());

            // Process the result with the server and receive the result
            TinyPlatform.VerifyReceipt(purchasedProduct.definition.id, purchasedProduct.receipt, PurchaseCallback);

            // Complete tells Unity IAP this transaction needs no further ProcessPurchase call.
            // Rewards are granted later in PurchaseCallback, once the server answers
            // VerifyReceipt.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Unity IAP purchase failed clean up and show message
        /// </summary>
        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
            Debug.Log("Purchase failure: " + failureReason);

            // hide purchase click shield
            ScreenOverlay.instance.ShowPurchasingClickShield(false);

            // send callback
            _purchaseFailedCallback.SafeInvoke();

            switch (failureReason) {
                // Only this reason shows a popup. Every other reason, such as the player
                // cancelling, is just logged.
                case PurchaseFailureReason.PurchasingUnavailable:
                    // show error message
                    var errorPopup = new PopupDialogueContent();
                    errorPopup.title = TinyLoc.GetText("ui_common_error");
                    errorPopup.message = TinyLoc.GetText("ui_common_connectionerror");
                    errorPopup.buttonText = TinyLoc.GetText("ui_common_ok");
                    TinyUI.Queue<PopupDialogue>(true, errorPopup);
                    break;
                default:
                    // no need to do anything
                    Debug.Log("[TinyIAP] - HandlePurchaseFailed with reason " + failureReason);
                    break;
            }
        }

        /// <summary>
        /// Unity IAP successful initialized
        /// </summary>
        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            Debug.Log("[IAPPurchases] Purchasing has been initialized successfully");
            _storeController = controller;
            _extensionProvider = extensions;
            // The controller and extensions are stored first, so IsInitialized already returns
            // true inside this callback.
            _initializeCompleteCallback.SafeInvoke();
        }
        #endregion
    }
}
