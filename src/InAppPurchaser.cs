/*
 * Wraps Unity IAP for the game's real-money shop items. Init turns every USD-priced entry of
 * GSetting.ListShopItem into a product id made of the lowercased shop type, a hyphen and the item
 * id, then registers those ids as consumables. Unity IAP answers through OnInitialized, which
 * stores the controller and extensions in static fields shared by every instance. BuyItem rebuilds
 * the same id to start a purchase, and ProcessPurchase parses it back to find the ShopItem and
 * grant it through UISupport. Init has to run before InitializePurchasing, because
 * InitializePurchasing reads the list that Init fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchaser : MonoBehaviour, IStoreListener
{
    public static InAppPurchaser instance;
    private static IStoreController m_StoreController;//Reference to Unity IAP
    private static IExtensionProvider m_StoreExtensionProvider;//Reference to the store extensions

    private static List<string> listProduct = null;

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys any later copy, so instance
    /// refers to the object that survives.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
    }

    public void Init()
    {
        listProduct = new List<string>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++)
        {
            if (GSetting.ListShopItem[i].PriceType == Currency.USD)
            {
                // For example, an item whose ShopType prints as "Gold" and whose Id is 3 becomes
                // "gold-3". BuyItem and ProcessPurchase depend on this exact format.
                listProduct.Add(GSetting.ListShopItem[i].ShopType.ToString().ToLower() + "-" + GSetting.ListShopItem[i].Id);
            }
        }

        // Initialization is skipped once the static controller exists, but the product list is
        // still rebuilt on every call.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Returns early once both store references are set, so products are registered only until the
    /// first successful start. Without a prior Init, listProduct is null here.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < listProduct.Count; i++)
        {
            builder.AddProduct(listProduct[i], ProductType.Consumable);
        }

        // Initialization is asynchronous. The result arrives later in OnInitialized or
        // OnInitializeFailed, and purchases attempted before that do nothing.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyItem(ShopItem item)
    {
        BuyProductID(item.ShopType.ToString().ToLower() + "-" + item.Id);
    }

    private void BuyProductID(string productId)
    {
        // If the store is not ready, the id is unknown or the product cannot be bought, the call
        // returns without feedback.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
            }
        }
        else
        {
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Restoring is attempted only on iOS and macOS players, through the Apple extension. On
        // other platforms the call has no effect.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => { });
        }
        else
        {
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    /// <summary>
    /// Unity IAP calls this for each completed transaction. Every path, including an unrecognized
    /// id, returns Complete, so no transaction is left pending.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;
        // Contains matches the tag anywhere in the id, not only at the start.
        if (productId.Contains("treasure-") || productId.Contains("ball-") || productId.Contains("road-") || productId.Contains("free-")
            || productId.Contains("gold-") || productId.Contains("diamon-") || productId.Contains("live-"))
        {
            // With "gold-3", info[0] is "gold" and info[1] is "3". The upper-cased "GOLD" must
            // match a ShopType member name exactly, or Enum.Parse throws.
            string[] info = productId.Split('-');

            ShopType shopType = (ShopType)Enum.Parse(typeof(ShopType), info[0].ToUpper());
            int id = int.Parse(info[1]);
            ShopItem item = null;
            for (int i = 0; i < GSetting.ListShopItem.Count; i++)
            {
                if (GSetting.ListShopItem[i].ShopType == shopType && GSetting.ListShopItem[i].Id == id)
                {
                    item = GSetting.ListShopItem[i];
                    break;
                }
            }

            if (item != null)
            {
                // The reward is granted first, and the analytics event is then logged with the
                // matched item's name and price.
                UISupport.Instance.OnPayFinish(item);
                AnalyticHelper.IAP_Click(productId, item.Name, item.Price.ToString());
            }
            else
            {
                Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
        }
        else
        {
            Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }
}
