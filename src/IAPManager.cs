using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


/// <summary>
/// Sets up Unity IAP with one non-consumable product and records its purchase in PlayerPrefs, where
/// ComplexityManager and Handler read it.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener {

    /// <summary>
    /// These are static so an instance in a reloaded scene reuses the existing store connection
    /// instead of initializing again.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public static string PRODUCT_ASTRO_BUNDLE = "astro_bundle";
    
    public Button buyBtn;
    Text price;
    


    // Use this for initialization
    void Start () {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        // With true, the price label is found even while the shop UI is inactive.
        price = buyBtn.GetComponentInChildren<Text>(true);
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        builder.AddProduct(PRODUCT_ASTRO_BUNDLE, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }
    
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OpenShopMenu(GameObject open)
    {
        if (IsInitialized())
        {
            // Until initialization finishes, the label keeps whatever text it already had.
            price.text = m_StoreController.products.WithID(PRODUCT_ASTRO_BUNDLE).metadata.localizedPriceString;
        }
        open.gameObject.SetActive(true);
    }

    public void CloseShopMenu(GameObject close)
    {
        close.gameObject.SetActive(false);
    }

    public void buyBundle()
    {
        BuyProductID(PRODUCT_ASTRO_BUNDLE);
        buyBtn.interactable = false;
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if(product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else// Otherwise ...
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. 
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // An ordinal comparison: the id must match exactly, including case.
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_ASTRO_BUNDLE, StringComparison.Ordinal))
        {
             // ComplexityManager and Handler each test this key for exactly 321 themselves, so any
             // change must be made in all three places.
             PlayerPrefs.SetInt("isPurchasedAdv",321);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
