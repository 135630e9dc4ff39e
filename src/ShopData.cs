/*
 * Keeps the shop catalogue in a CSV file under the persistent path and mirrors it into
 * GSetting.ListShopItem. LoadData reads that file when present; when it is missing or fails to
 * parse, the bundled copy from the streaming path is copied over and LoadData runs again half a
 * second later through _LoadData. A successful load sets InitController's loadedShopData flag, and
 * SaveData writes the list back in the same column order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Globalization;

public class ShopData : MonoBehaviour
{
    public static ShopData Instance;

    void Awake()
    {
        // The first instance to wake becomes Instance; later ones leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void LoadData()
    {
        string src = UISupport.GetPersistentPath() + "shopconfig.csv";
        if (!File.Exists(src))
        {
            UISupport.Instance.CopyFile(UISupport.GetStreamingPath() + "shopconfig.csv", UISupport.GetPersistentPath() + "shopconfig.csv");
            StartCoroutine(_LoadData());
        }
        else
        {
            try
            {
                // A fresh list on each attempt, so rows added before a parse failure do not
                // survive the retry.
                GSetting.ListShopItem = new List<ShopItem>();
                using (StreamReader reader = new StreamReader(src))
                {
                    string line;
                    int rowCount = 0;
                    // Reading stops at end of file or at the first empty line; row 0 is the header
                    // and is skipped.
                    while ((line = reader.ReadLine()) != null && line != string.Empty)
                    {
                        if (rowCount != 0)
                        {
                            // Plain comma split with no quoting, so a Name containing a comma
                            // shifts every later column.
                            string[] strs = line.Split(',');
                            ShopItem item = new ShopItem(strs);
                            GSetting.ListShopItem.Add(item);
                        }

                        rowCount++;
                    }
                }

                Debug.Log("Loaded " + GSetting.ListShopItem.Count + " shop item");

                if (InitController.Instance != null)
                {
                    InitController.Instance.loadedShopData = true;
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                
                // Any failure, such as an unknown enum name or a short row, replaces the
                // persistent file with the bundled one before retrying.
                File.Delete(UISupport.GetPersistentPath() + "shopconfig.csv");
                UISupport.Instance.CopyFile(UISupport.GetStreamingPath() + "shopconfig.csv", UISupport.GetPersistentPath() + "shopconfig.csv");
                StartCoroutine(_LoadData());
            }
        }
    }

    IEnumerator _LoadData()
    {
        yield return new WaitForSeconds(0.5f);
        LoadData();
    }

    public void SaveData()
    {
        // An empty list writes nothing and leaves the existing file in place.
        if (GSetting.ListShopItem.Count == 0)
        {
            return;
        }

        string src = UISupport.GetPersistentPath() + "shopconfig.csv";
        if (File.Exists(src))
        {
            File.Delete(src);
        }

        string content = string.Empty;
        content += "Id,Name,EarnType,Earn,PriceType,Price,ShopType\n";

        for (int i = 0; i < GSetting.ListShopItem.Count; i++)
        {
            // Invariant culture keeps '.' as the decimal point for Earn and Price, matching the
            // invariant parse in ShopItem.
            string currLine = GSetting.ListShopItem[i].Id + ","
                            + GSetting.ListShopItem[i].Name + ","
                            + GSetting.ListShopItem[i].EarnType.ToString() + ","
                            + GSetting.ListShopItem[i].Earn.ToString(CultureInfo.InvariantCulture) + ","
                            + GSetting.ListShopItem[i].PriceType.ToString() + ","
                            + GSetting.ListShopItem[i].Price.ToString(CultureInfo.InvariantCulture) + ","
                            + GSetting.ListShopItem[i].ShopType.ToString();

            content = content + currLine + "\n";
        }

        File.WriteAllText(src, content);
    }
}
