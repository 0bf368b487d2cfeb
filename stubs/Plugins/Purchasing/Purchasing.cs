// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the products it is given (each at
// a test price of $0.99) and never takes money. Every purchase fails with PurchasingUnavailable, unless a test
// sets UnityPurchasing.TestOnlyPurchasesSucceed (off by default, cleared with each fresh world; nothing
// in the game or the start sets it). Store answers come on the next frame; each call is recorded in
// UnityPurchasing.Recorded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public class ProductDefinition {
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) {
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata {
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
		public ProductMetadata() : this("", "", "", "", 0m) { }
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice) {
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
	}

	public class Product {
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		public Product(ProductDefinition definition, ProductMetadata metadata) {
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}
	}

	public class ProductCollection {
		readonly List<Product> m_Products;
		internal ProductCollection(IEnumerable<Product> products) { m_Products = products.ToList(); }
		public Product[] all { get { return m_Products.ToArray(); } }
		public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreListener {
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider {
		T GetExtension<T>();
	}

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return s_Instance; }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		/// <summary>
		/// The modules passed in are ignored in this stub; Unity IAP uses them to choose the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }
		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing {
		public static readonly List<string> Recorded = new List<string>();
		// Test-only: lets purchases succeed (ProcessPurchase) instead of failing. Never set by the game or the start.
		public static bool TestOnlyPurchasesSucceed;
		static readonly List<Action> s_Pending = new List<Action>();
		static int s_Transactions;

		static UnityPurchasing() {
			Engine.FrameUpdate += RunPending;
			Engine.WorldReset += () => { Recorded.Clear(); s_Pending.Clear(); TestOnlyPurchasesSucceed = false; s_Transactions = 0; };
		}

		static void RunPending() {
			if (s_Pending.Count == 0) return;
			List<Action> now = new List<Action>(s_Pending);
			s_Pending.Clear();
			foreach (Action a in now) a();
		}

		internal static void Later(Action a) { s_Pending.Add(a); }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			Recorded.Add("Initialize " + string.Join(",", builder.definitions.Select(d => d.id)));
			Store store = new Store(builder.definitions.Select(d => new Product(d, new ProductMetadata("$0.99", d.id, "", "USD", 0.99m))), listener);
			Later(() => listener.OnInitialized(store, store));
		}

		internal static string NextTransaction() { return "test-transaction-" + (++s_Transactions); }

		class Store : IStoreController, IExtensionProvider {
			readonly IStoreListener m_Listener;
			public ProductCollection products { get; private set; }

			public Store(IEnumerable<Product> products, IStoreListener listener) {
				this.products = new ProductCollection(products);
				m_Listener = listener;
			}

			/// <summary>
			/// Returns the default value, null for the extension interfaces, in this stub, whereas
			/// Unity IAP returns the store's extension object.
			/// </summary>
			public T GetExtension<T>() { return default(T); }

			public void InitiatePurchase(string productId) {
				Product p = products.WithID(productId);
				if (p == null) {
					Recorded.Add("InitiatePurchase " + productId + " ProductUnavailable");
					Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata()) { availableToPurchase = false };
					Later(() => m_Listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				InitiatePurchase(p);
			}

			public void InitiatePurchase(Product product) {
				if (!TestOnlyPurchasesSucceed) {
					Recorded.Add("InitiatePurchase " + product.definition.id + " PurchasingUnavailable");
					Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
					return;
				}
				product.transactionID = NextTransaction();
				product.receipt = "{\"Store\":\"test\",\"TransactionID\":\"" + product.transactionID + "\"}";
				Recorded.Add("InitiatePurchase " + product.definition.id + " paid " + product.transactionID);
				// The listener's ProcessPurchase result is not kept, so a Pending answer is never
				// delivered again later, unlike Unity IAP.
				Later(() => m_Listener.ProcessPurchase(new PurchaseEventArgs(product)));
			}

			/// <summary>
			/// Only recorded in this stub; Unity IAP completes the pending transaction with the
			/// store.
			/// </summary>
			public void ConfirmPendingPurchase(Product product) { Recorded.Add("ConfirmPendingPurchase " + product.definition.id); }
		}
	}
}
