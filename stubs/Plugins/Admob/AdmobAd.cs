// Stand-in for the AdMob plug-in (AdmobAd, AdmobAdListener): no ad network here, so no ad is ever ready unless a test says so.
using UnityEngine;

public class AdmobAd
{
    private static AdmobAd instance;

    public static int InterstitialsShown;

    public static AdmobAd Instance()
    {
        if (instance == null)
            instance = new AdmobAd();
        return instance;
    }

    public void LoadInterstitialAd(bool testMode = false)
    {
        Debug.Log("AdmobAd: no ad network here, no interstitial loaded");
    }

    public void ShowInterstitialAd()
    {
        if (AdmobAdListener.Ready)
            InterstitialsShown++;
    }
}

public class AdmobAdListener : MonoBehaviour
{
    /// <summary>Test switch: an interstitial is ready only while a test sets this.</summary>
    public static bool ReadyForTest;

    public static bool ForCredits;

    public static bool Ready
    {
        get { return ReadyForTest; }
    }
}
