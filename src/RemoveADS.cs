/*
 * Offers to buy ad removal: Buy Now hands the first shop item that grants NOADS to InAppPurchaser.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveADS :PopupUI
{

    public static RemoveADS instance;
    private Button btnBuyNow;
    public void Init()
    {
        if(instance == null)
        {
            instance = this;
        }
        btnBuyNow = window.Find("4.BtnBuyNow").gameObject.GetComponent<Button>();
        btnBuyNow.onClick.AddListener(BtnBuyNow_Click);
        ShowPopup();
    }

    private void BtnBuyNow_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        // If no shop item grants NOADS, the click does nothing beyond the sound.
        foreach (ShopItem item in GSetting.ListShopItem)
        {
            if (item.EarnType == Currency.NOADS)
            {
                InAppPurchaser.instance.BuyItem(item);
                break;
            }
        }
    }
}
