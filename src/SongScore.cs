namespace pelnotor
{
    /// <summary>The best result of one level: stars, progress percent and score.</summary>
    [System.Serializable]
    public class SongScore
    {
        public int Level;
        public int Star;
        public float Percent;
        public int Score;
    }
}

namespace Stores
{
    // ShopItemSelection.cs imports this namespace; nothing in it is used.
    internal static class StoresPlaceholder
    {
    }
}
