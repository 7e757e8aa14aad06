/*
 * Shows one preview model under a parent. Awake spawns the first prefab, Start renders each
 * preview camera once, and SelectTank swaps in a copy of the prefab whose name matches.
 */
using UnityEngine;

public class GarageTankPreviewController : MonoBehaviour {

	public GameObject currentTankParent;
	public GameObject previewCamsParent;
	public GameObject[] previewTanks;

	// Use this for initialization
	void Awake () {
		SelectTank(previewTanks[0].name);
	}

	void Start(){

        //render all previews once (save FPS later)
        Camera[] cams = previewCamsParent.GetComponentsInChildren<Camera>(true);
        for (int i = 0; i < cams.Length; i++)
        {
            cams[i].Render();
        }
    }

	public void SelectTank(string id){

		for (int i = 0; i < previewTanks.Length; i++) {

			if (previewTanks [i].name == id) {

				if (currentTankParent.transform.childCount > 0)
				{
					// Only the first child is removed, and Destroy takes effect at the end of the
					// frame.
					Destroy(currentTankParent.transform.GetChild(0).gameObject);
				}

				GameObject tank = Instantiate(previewTanks [i]);
				tank.transform.SetParent(currentTankParent.transform, false);
				tank.transform.ResetTransformLocally ();
				tank.transform.SetLayerRecursive(currentTankParent.layer, 99);

			}
		}
	}
}
