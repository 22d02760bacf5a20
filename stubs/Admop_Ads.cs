// Stand-in for the ad service: shows no ad, only logs that one was asked for.
using UnityEngine;

public class Admop_Ads : MonoBehaviour
{
    public static Admop_Ads Instance;

    void Awake()
    {
        Instance = this;
    }

    // Nothing is logged once NoAds is saved true (a cash shop purchase saves it).
    public void ShowInterstitialAd()
    {
        if (ES2.Load<bool>("NoAds"))
        {
            return;
        }
        Debug.Log("Interstitial ad requested");
    }
}
