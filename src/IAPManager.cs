/*
 * Registers every id in productos with the store as a consumable, and keeps the controller once
 * initialization succeeds. Opening the dialog disables the product buttons and asks the client to
 * check purchase activity, and Verificado enables them again. A purchase passes its receipt to the
 * client for verification and is reported complete at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace VirtualMono
{
	public class IAPManager : MonoBehaviour, IStoreListener
	{
		public static IAPManager Instance;
		public GameObject cuadro;
		public Button[] productosBtns;
		public string[] productos;
		IStoreController controlador;

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (string producto in productos)
			{
				builder.AddProduct(producto, ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}

		public void AbrirCuadro()
		{
			ActivarProductos(false);
			cuadro.SetActive(true);
			Interfaz.ins.mClient.ComprobarActividadCompra();
		}

		public void DesactivarCuadro()
		{
			cuadro.SetActive(false);
		}

		public void Verificado()
		{
			ActivarProductos(true);
		}

		void ActivarProductos(bool activo)
		{
			foreach (Button boton in productosBtns)
			{
				boton.interactable = activo;
			}
		}

		public void Comprar(int i)
		{
			// Needs OnInitialized to have run first. i indexes productos, whose order matches
			// productosBtns.
			controlador.InitiatePurchase(productos[i]);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			controlador = controller;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("IAP no inicializado: " + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Interfaz.ins.mClient.VerificarCompra(e.purchasedProduct.receipt);
			// Complete tells the store the purchase needs no further processing here.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			PopInfo.Mostrar(Lang.Tradu("Compra fallida"), Lang.Tradu("No se ha podido completar la compra."), null);
		}
	}
}
