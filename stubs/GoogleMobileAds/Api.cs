// Stand-in for the Google Mobile Ads plugin, GoogleMobileAds.Api (stubs/GoogleMobileAds): the three types
// the game's copies of the plugin's client interfaces name. No ad is ever requested here.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }
}
