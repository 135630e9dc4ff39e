/*
 * Serializable record for one audio entry, holding its path, name, tempo (bmp), start time,
 * diamond price, type and version.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
    public string path, name;
    public float bmp  ,startTime;
    public int diamonds;
    // Music, SFX(mating, speedUp,kiss,hit)
    public string type;
    public int version;

    public Item()
    {

    }

    public Item(string path, string name, float bmp, float startTime, int diamonds, string type, int version)
    {
        this.path = path;
        this.name = name;
        this.bmp = bmp;
        this.startTime = startTime;
        this.diamonds = diamonds;
        this.type = type;
        this.version = version;
    }

    /// <summary>
    /// Changes only tempo and start time; the other fields stay as built.
    /// </summary>
    public void UpdateBPM(float bmp, float startTime)
    {
        this.startTime = startTime;
        this.bmp = bmp;
    }
}
