using UnityEngine;

// The options page of the menu; the title screen reapplies the saved resolution with it.
public class SettingsController : NavigationPage
{
	public static void ReapplyResolutionSetting(int resolutionIx)
	{
		Vector2 resolution = Constants.resolutionOptions[resolutionIx];
		Screen.SetResolution((int)resolution.x, (int)resolution.y, true);
	}

	protected override void NavigateToSelf()
	{
		MenusManager.instance.DisplayPopupPage(gameObject);
	}
}
