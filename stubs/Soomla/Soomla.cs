// Stand-in for the Soomla SDK (stubs/Soomla): Traceback (ad tracking) only logs its start. Soomla.Store
// and Soomla.Highway are imported by the game but nothing in them is used.
using UnityEngine;

namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        public static void Initialize(string appKey, string userId)
        {
            Debug.Log("[Soomla] Traceback initialize appKey=" + appKey + " userId=" + userId);
        }
    }
}

namespace Soomla.Store
{
    /// <summary>Placeholder so the namespace exists; the game uses nothing from it.</summary>
    internal static class SoomlaStorePlaceholder { }
}

namespace Soomla.Highway
{
    /// <summary>Placeholder so the namespace exists; the game uses nothing from it.</summary>
    internal static class SoomlaHighwayPlaceholder { }
}
