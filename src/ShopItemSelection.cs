/*
 * Wires its Button to a shop entry whose index is read from the GameObject's name. Names
 * containing shop_ or free_ select an item from GSetting.ListShopItem, and ad-priced items store
 * that index as processId on PurchaseShop or FreeItemShop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Stores;

public class ShopItemSelection : MonoBehaviour
{
    private Button purchaseButton;

    // Use this for initialization
    void Start()
    {
        // Requires a Button on the same object. The click listener is added in Start.
        purchaseButton = gameObject.GetComponent<Button>();
        purchaseButton.onClick.AddListener(ButtonClick);
    }

    private void ButtonClick()
    {
        if (gameObject.name.Contains("shop_"))
        {
            // The name must be the prefix followed by a number, so "shop_4" gives index 4. Any
            // other text makes int.Parse throw, and the number must be a valid list index.
            int index = int.Parse(gameObject.name.Replace("shop_", string.Empty));
            ShopItem item = GSetting.ListShopItem[index];

            if (item.PriceType == Currency.USD)
            {
            }
            else if (item.PriceType == Currency.ADS)
            {
                PurchaseShop.Instance.processId = index;
                if (item.EarnType == Currency.DIAMOND)
                {
                }
                else if (item.EarnType == Currency.LIVE)
                {
                }
            }
        }
        else if (gameObject.name.Contains("free_"))
        {
            int index = int.Parse(gameObject.name.Replace("free_", string.Empty));
            ShopItem item = GSetting.ListShopItem[index];

            if (item.PriceType == Currency.ADS)
            {
                FreeItemShop.Instance.processId = index;
                if (item.EarnType == Currency.DIAMOND)
                {
                }
                else if (item.EarnType == Currency.LIVE)
                {
                }
            }
        }

    }
}
