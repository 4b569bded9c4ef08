/*
 * Handles the Unity IAP purchase of a single non-consumable product named by iapID, with this
 * class acting as its own store listener. Start begins store initialization, and OnInitialized
 * stores the controller and extension provider. isInitialized checks both before buySku may start
 * a purchase. ProcessPurchase sends a matching purchase on to MainController.removeAdsCallback and
 * marks every purchase as complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Topple
{
    public class IAPManager : MonoBehaviour, IStoreListener {
        private IStoreController storeController;
        private IExtensionProvider extensionProvider;
        private string iapID = "remove_ads";
        private Environment env;
        private MainController mc;

        // Use this for initialization
        void Start() {
            if (storeController == null) {
                this.initializeStore();
            }
            
            this.env = GetComponent<Environment>();
            this.mc = GetComponent<MainController>();
        }

        // initialize iap
        public void initializeStore() {
            // Once both store references are set, repeated calls do nothing.
            if (isInitialized()) { return; }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(this.iapID, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        // return true if iap is initialized
        private bool isInitialized() {
            return storeController != null && extensionProvider!=null;
        }

        // buy a sku
        public string buySku(string skuId) {
            if (isInitialized()) {
                Product product = storeController.products.WithID(skuId);
                // WithID can return null for an ID the store does not know.
                if(product != null && product.availableToPurchase) {
                    print("buying product "+skuId);
                    storeController.InitiatePurchase(product);
                    return null;
                } else {
                    print("product not available " + skuId);
                    return "Product is not available";
                }
            } else {
                print("store not initialized");
                this.initializeStore();
                return "Store is not initialized, please try again";
            }
        }

        // callback for iap successfully initialized
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
            this.storeController = controller;
            this.extensionProvider = extensions;
        }

        // callback for iap could not initialize
        public void OnInitializeFailed(InitializationFailureReason error) {
            // The failure is only logged, and a later buySku call will retry initialization.
            print("on initialize failed");
        }

        // process purchase
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
            // An ordinal comparison means the product ID must match exactly, including case.
            if (string.Equals(args.purchasedProduct.definition.id, iapID, System.StringComparison.Ordinal)) {
                print("purchase success");
                this.mc.removeAdsCallback();
            } else {
                print("purchase failed wrong ID " + args.purchasedProduct.definition.id);
            }
            // Complete is returned even when the ID does not match, which tells Unity IAP the
            // purchase needs no further processing.
            return PurchaseProcessingResult.Complete;
        }

        // purchase fail callback
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
            print("purchase failed for " + product.definition.storeSpecificId + ": " + failureReason.ToString());
        }
    }
}
