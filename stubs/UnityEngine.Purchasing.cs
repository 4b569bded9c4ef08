// Stand-in for the store (UnityEngine.Purchasing), a billing service: it is not rebuilt. It answers
// unpaid: a purchase ends in OnPurchaseFailed. Only a test's own call may make the next purchase paid
// (nextPurchasePaid) or the store not ready (storeReady).
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType { NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider {
	}

	public class ProductDefinition {
		public string id, storeSpecificId;
	}

	public class Product {
		public ProductDefinition definition;
		public bool availableToPurchase;
	}

	public class ProductCollection {
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) => all.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder {
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			// Every product is marked available at once here, whereas in Unity IAP that comes from
			// the store's answer.
			products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id }, availableToPurchase = true });
			return this;
		}
	}

	public static class UnityPurchasing {
		public static bool storeReady = true;
		public static bool nextPurchasePaid;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			if (!storeReady) {
				listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
				return;
			}
			var store = new Store { listener = listener, products = builder.products };
			// OnInitialized is called at once, before Initialize returns, whereas Unity IAP calls
			// it later, when the store answers.
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider {
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product) {
				if (nextPurchasePaid) {
					nextPurchasePaid = false;
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				} else {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security {
}
