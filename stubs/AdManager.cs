// Stand-in for the ad service's AdManager, which is not here: no ad is shown, the banners print
// what would show or hide.
using System;

public class AdManager {
	public static AdManager Instance { get; } = new AdManager();

	public void BannerShow(string name) { Console.WriteLine("  ad banner shown: " + name + " (no ad here)"); }

	public void BannerHide(string name) { Console.WriteLine("  ad banner hidden: " + name); }
}
