using System;
using System.Collections.Generic;
using ServerObjects;
using UnityEngine;
using UnityEngine.Purchasing;

namespace VALBEVIK
{
	/// <summary>
	/// Store purchases through Unity IAP. Each buy is kept as a PurchaseOperation until the store
	/// answers and the game server has checked the receipt and granted the product.
	/// </summary>
	public class IAPPurchaser : Singleton<IAPPurchaser>, IStoreListener
	{
		IStoreController m_Controller;
		bool m_InitFailed;
		readonly Dictionary<string, PurchaseOperation> m_Pending = new Dictionary<string, PurchaseOperation>();

		void Awake()
		{
			if (transform.parent == null) DontDestroyOnLoad(gameObject);
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			// The products the store sells: the StoreDB Android IAP rows, the ones the shop prices and buys.
			DB.StoreDB.StoreImport store = new ObjectSerializer<DB.StoreDB.StoreImport>().GetSerializedObjectFromTextAsset(DB.DBFileHelper.TestLoadFromAB("StoreDB"));
			foreach (DB.StoreDB.IAPAndroid iap in store.IAPsAndroid)
				builder.AddProduct(iap.productID, ProductType.Consumable);
			UnityPurchasing.Initialize(this, builder);
		}

		public bool IsInitialized()
		{
			return m_Controller != null;
		}

		/// <summary>Purchases made before login would be validated here; none are ever queued.</summary>
		public void ProcessQueuedPurchasesFromBeforeLogin()
		{
		}

		/// <summary>The store's metadata for the product, or an empty one (no price) if the store does not list it.</summary>
		public ProductMetadata GetProductMetadata(string productId)
		{
			Product p = m_Controller != null ? m_Controller.products.WithID(productId) : null;
			return p != null ? p.metadata : new ProductMetadata();
		}

		public void BuyConsumable(string productId, Action<Product, ServerObj_Response> onComplete, Action<Product, string, string> onFailure)
		{
			if (m_Controller == null || string.IsNullOrEmpty(productId))
			{
				onFailure?.Invoke(null, productId, m_InitFailed ? "store unavailable" : "store not initialized");
				return;
			}
			if (m_Pending.ContainsKey(productId))
			{
				onFailure?.Invoke(null, productId, "purchase already pending");
				return;
			}
			m_Pending[productId] = new PurchaseOperation { onComplete = onComplete, onFailure = onFailure };
			m_Controller.InitiatePurchase(productId);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_Controller = controller;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			m_InitFailed = true;
			Debug.LogWarning("IAPPurchaser: store initialization failed: " + error);
		}

		/// <summary>
		/// Paid: the server checks the receipt and grants the product; the purchase stays pending
		/// until it has, then is confirmed and the caller gets the server's reply.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Product product = e.purchasedProduct;
			ServerManager.Instance.SendMSG_validateIAP(product.definition.id, product.receipt, resp => {
				if (!resp.success)
				{
					Fail(product, product.definition.id, resp.error);
					return;
				}
				m_Controller.ConfirmPendingPurchase(product);
				PurchaseOperation op;
				if (m_Pending.TryGetValue(product.definition.id, out op))
				{
					m_Pending.Remove(product.definition.id);
					op.product = product;
					op.onComplete?.Invoke(product, resp);
				}
			});
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Fail(product, product != null ? product.definition.id : null, reason.ToString());
		}

		void Fail(Product product, string productId, string error)
		{
			PurchaseOperation op;
			if (productId == null || !m_Pending.TryGetValue(productId, out op))
			{
				return;
			}
			m_Pending.Remove(productId);
			op.product = product;
			op.onFailure?.Invoke(product, productId, error);
		}

		public override void Reset()
		{
			m_Pending.Clear();
		}
	}
}
