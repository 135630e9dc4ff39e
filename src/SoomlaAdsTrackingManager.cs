/*
 * Initializes SoomlaTraceback with appKey and an id: the advertising identifier when one is
 * supplied, otherwise SystemInfo.deviceUniqueIdentifier. Initialization happens inside the
 * request's callback, not in Start itself.
 */
using UnityEngine;
using Soomla.Traceback;

public class SoomlaAdsTrackingManager : MonoBehaviour {
    public string appKey = "YOUR_SOOMLA_APP_KEY";

    public void Start () {
        Application.RequestAdvertisingIdentifierAsync(
                    (string advertisingId, bool trackingEnabled, string error) =>
                    {
                        string id = advertisingId; 
                        if(string.IsNullOrEmpty(id)) {
                            id = SystemInfo.deviceUniqueIdentifier;
                        }
                        else {
                        }

                        SoomlaTraceback.Initialize(appKey, id);
                    }
                );
	}
}
