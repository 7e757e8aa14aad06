using UnityEngine;

// One step of the tutorial navigator's dialog: its object, shown when the step is activated.
public class TutorialNavigatorDialogEntry : MonoBehaviour
{
	public void ActivateDialog()
	{
		gameObject.SetActive(true);
	}
}
