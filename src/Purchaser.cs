using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys the full version, one non-consumable product, through the store. Callbacks get
/// (ok, message, wait): wait is true while the store is still starting.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public const string FullVersionId = "full_version";

    protected IStoreController StoreController;
    protected IExtensionProvider StoreExtensions;
    protected string InitializeError;
    protected Action<bool, string, bool> PendingCallback;

    private void Awake()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(FullVersionId, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyNonConsumable(Action<bool, string, bool> callback)
    {
        if (StoreController == null)
        {
            // Without an error the store is still starting, and the caller may try again.
            callback(false, InitializeError ?? "Store is starting", InitializeError == null);
            return;
        }

        Product product = StoreController.products.WithID(FullVersionId);
        if (product == null || !product.availableToPurchase)
        {
            callback(false, "Product not available", false);
            return;
        }

        PendingCallback = callback;
        StoreController.InitiatePurchase(product);
    }

    public void RestorePurchases()
    {
        if (StoreExtensions == null)
        {
            Debug.Log("Restore: store not ready");
            return;
        }
        StoreExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Restore: " + result));
    }

    protected void Answer(bool ok, string message)
    {
        Action<bool, string, bool> callback = PendingCallback;
        PendingCallback = null;
        if (callback != null)
        {
            callback(ok, message, false);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        StoreController = controller;
        StoreExtensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        InitializeError = error.ToString();
    }

    /// <summary>
    /// Bought or restored: the full version is saved and the demo limits end for this session.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e.purchasedProduct.definition.id == FullVersionId)
        {
            SaveGame.Instance.IAPFullVersion = true;
            SaveGame.Save();
            MenuManager.Demo = false;
            Answer(true, "ok");
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Answer(false, failureReason.ToString());
    }
}
