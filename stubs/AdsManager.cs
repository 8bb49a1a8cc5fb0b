// Stand-in for the ad service: it shows no ad, it logs what it would show or hide.
using UnityEngine;

public class AdsManager
{
    public static readonly AdsManager instance = new AdsManager();

    public enum AdPlacement { Banner, MainMenu, GameOver }

    public void ShowAd(AdPlacement placement)
    {
        Debug.Log("Ad shown: " + placement);
    }

    public void HideBannerAd()
    {
        Debug.Log("Ad hidden: Banner");
    }
}
