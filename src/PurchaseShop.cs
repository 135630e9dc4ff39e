/*
 * A shop window that builds one row per entry of the global shop item list inside a scroll view,
 * showing the item name, a diamond icon and either an ad button or a dollar price. Awake finds the
 * title and close button under the scroll content; Init rebuilds all rows and shows the window.
 * CompletePurchase indexes the global list directly, which matches row order because rows are
 * built in list order.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseShop : SettingUI
{
    public static PurchaseShop Instance;

    private RectTransform contentParent;

    private const float startY = 430f;
    private const float stepY = 165f;

    Transform title;
    Button btnCloseSub;
    private const float titleDistance = 150f;

    [HideInInspector]
    public int processId = -1;
    
    private void Awake()
    {
        if (Instance == null) Instance = this;
        SettingWindow();
        // The child path "1.Scroll/Viewport/Content/Title" must exist under the window, or Find
        // returns null and the next line fails.
        title = window.Find("1.Scroll").Find("Viewport").Find("Content").Find("Title");
        btnCloseSub = title.Find("BtnClose").gameObject.GetComponent<Button>();
        btnCloseSub.onClick.AddListener(BtnClose_Click);
    }

    public void Init()
    {
        window.gameObject.SetActive(true);
        LoadContent();
        ShowUI();
    }

    #region Load Item
    public void LoadContent()
    {
        // Old rows are removed by their "ShopItem" tag before rebuilding, so repeated loads do not
        // duplicate rows.
        UISupport.Instance.DestroyGOByTag("ShopItem");
        contentParent = window.Find("1.Scroll").Find("Viewport").Find("Content").gameObject.GetComponent<RectTransform>();
        if (GSetting.ListShopItem != null)
        {
            Vector3 _originalPos = Vector3.zero;
            // Height reserves one extra row plus 300 units and never drops below 1378. Example: 5
            // items give 6 × 165 + 300 = 1290, raised to 1378 at position 0; 10 items give 2115,
            // and the content moves down by (2115 - 1378) / 2 = 368.5.
            float _height = (GSetting.ListShopItem.Count + 1) * stepY + 300f;
            if (_height < 1378f)
            {
                _height = 1378f;
            }
            else
            {
                _originalPos.y = -(_height - 1378f) / 2;
            }
            contentParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);
            // The title sits 150 below the content top, e.g. at 539 for a 1378 height.
            title.SetLocalPosition(new Vector3(0f, _height / 2 - titleDistance, 0f));
            contentParent.transform.localPosition = _originalPos;
            for (int i = 0; i < GSetting.ListShopItem.Count; i++)
            {
                GameObject _shopItem = Instantiate(Resources.Load("Prefabs/ShopItem") as GameObject, Vector3.zero, Quaternion.identity);
                _shopItem.gameObject.name = "shop_" + i.ToString();
                _shopItem.gameObject.tag = "ShopItem";

                _shopItem.transform.SetParent(contentParent);
                _shopItem.transform.localScale = Vector3.one;
                // Rows start 150 below the title and step down 165 each: with the title at 539,
                // rows land at 389, 224, 59 and so on.
                _shopItem.transform.localPosition = new Vector3(0f, title.localPosition.y - i * stepY - titleDistance, 0f);
                //Set Size Item
                Image _boardItem = _shopItem.GetComponent<Image>();
                _boardItem.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GSetting.ScreenWidth - 100);
                Image _icon = _shopItem.transform.GetChild(0).gameObject.GetComponent<Image>();
                _icon.sprite = UISupport.Instance.uiAtlas.GetSprite("diamond");
                Text _name = _shopItem.transform.GetChild(1).gameObject.GetComponent<Text>();
                _name.text = GSetting.ListShopItem[i].Name;
                Button _btnAds =  _shopItem.transform.GetChild(2).gameObject.GetComponent<Button>();
                Button _btnPrice = _shopItem.transform.GetChild(3).gameObject.GetComponent<Button>();
                if(GSetting.ListShopItem[i].PriceType == Currency.ADS)
                {
                    _btnAds.gameObject.SetActive(true);
                    _btnPrice.gameObject.SetActive(false);
                }
                else if(GSetting.ListShopItem[i].PriceType == Currency.USD)
                {
                    _btnAds.gameObject.SetActive(false);
                    _btnPrice.gameObject.SetActive(true);
                    _btnPrice.transform.GetChild(0).gameObject.GetComponent<Text>().text = "$" + GSetting.ListShopItem[i].Price.ToString();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Only diamond rewards are credited; Earn is truncated to an int before being added.
    /// </summary>
    public void CompletePurchase(int id)
    {
        ShopItem _currentItem = GSetting.ListShopItem[id];
        Debug.Log(id + " - " + _currentItem.EarnType);
        switch (_currentItem.EarnType)
        {
            case Currency.DIAMOND:
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + (int)_currentItem.Earn);
                break;
            default:
                break;
        }
    }
}
