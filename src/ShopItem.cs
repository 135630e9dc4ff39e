/*
 * One catalogue row. The string-array constructor reads the columns in the order Id, Name,
 * EarnType, Earn, PriceType, Price, ShopType, the same order ShopData writes them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem
{
    public int Id;
    public string Name;
    public Currency EarnType;
    public float Earn;
    public Currency PriceType;
    public float Price;
    public ShopType ShopType;

    public ShopItem()
    {
        Id = 0;
        Name = string.Empty;
        EarnType = Currency.NONE;
        Earn = 0;
        PriceType = Currency.NONE;
        Price = 0;
        ShopType = ShopType.TREASURE;
    }

    public ShopItem(string[] strs)
    {
        Id = int.Parse(strs[0]);
        Name = strs[1];
        // Enum.Parse needs the exact member name and throws on an unknown value.
        EarnType = (Currency)System.Enum.Parse(typeof(Currency), strs[2]);
        // Invariant culture, so "2.5" parses the same on every locale.
        Earn = float.Parse(strs[3], System.Globalization.CultureInfo.InvariantCulture);
        PriceType = (Currency)System.Enum.Parse(typeof(Currency), strs[4]);
        Price = float.Parse(strs[5], System.Globalization.CultureInfo.InvariantCulture);
        ShopType = (ShopType)System.Enum.Parse(typeof(ShopType), strs[6]);
    }
}
