// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing store: answers every purchase unpaid/declined unless a test sets UnityPurchasing.pagoDeTest.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { PurchasingUnavailable }

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
		public string receipt;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> productos = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			productos.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Only a test sets this; then purchases are paid.</summary>
		public static bool pagoDeTest;
		static int transacciones;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// OnInitialized runs synchronously inside Initialize, with null extensions; Unity IAP
			// initializes asynchronously and reports later.
			listener.OnInitialized(new Controlador { listener = listener, builder = builder }, null);
		}

		class Controlador : IStoreController
		{
			public IStoreListener listener;
			public ConfigurationBuilder builder;

			public void InitiatePurchase(string productId)
			{
				Product product = new Product { definition = builder.productos.Find(p => p.id == productId) ?? new ProductDefinition { id = productId } };
				if (!pagoDeTest)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = "{\"productId\":\"" + productId + "\",\"transactionId\":\"test-" + (++transacciones) + "\"}";
				// ProcessPurchase runs inside InitiatePurchase and its answer is not used, so a
				// Pending result is never followed up.
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
		}
	}
}
