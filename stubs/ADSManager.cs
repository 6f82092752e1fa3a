// Stand-in for the ad plug-in's manager: it logs the ads it would show.
using UnityEngine;

public class ADSManager
{
	public static readonly ADSManager instance = new ADSManager();
	public void CreateBannerTop() => Debug.Log("Ad: banner shown at the top");
	public void destroyBanner() => Debug.Log("Ad: banner removed");
	public void ShowInter() => Debug.Log("Ad: interstitial shown");
}
