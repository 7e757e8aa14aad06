/*
 * Credits popup: NavigateToSelf shows it through MenusManager, and the close button clears the
 * popup with null.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsController : NavigationPage {
	[SerializeField]
	Button closeBtn;

	protected override void Awake()
	{
		base.Awake();
		closeBtn.onClick.AddListener(
			() => {
				MenusManager.instance.DisplayPopupPage(null);
		});
	}

	protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPopupPage(this.gameObject);
    }
}
