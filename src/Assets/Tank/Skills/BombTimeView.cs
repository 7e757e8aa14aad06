/*
 * Shows a bomb's remaining fuse as a slider and a percentage that fade out with camera distance.
 * Awake reads the fuse length from the bomb's EntityProjectileBomb and starts a per-frame
 * countdown that writes time. Update decides visibility and alpha from the camera's distance, and
 * while the view is visible UpdateBar turns time/maxTime into the bar and the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BombTimeView : MonoBehaviour {
    
    [SerializeField]
    Canvas canvas;

    [SerializeField]
    CanvasGroup canvasGroup;
    
    [SerializeField]
    Text damageText;

    [SerializeField]
    Slider damageSlider;

	[SerializeField]
    GameObject bomb;

    float time;
    float maxTime;

    [SerializeField]
    float fadeByDist = 100.0f;

    void Awake() 
    {
        damageSlider.SetDirection(Slider.Direction.LeftToRight, false);

		// Passing true includes inactive children, so every part of the view, this object
		// included, goes on the health-bar layer.
		Transform[] trans = this.gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform t in trans)
		{
			t.gameObject.layer = Constants.layerHealthBars;
		}
		maxTime = bomb.GetComponent<EntityProjectileBomb>().bombFuseTime;
		time = maxTime;
		StartCoroutine(StartBombCountdown());
    }

    void Update() 
    {
		// A destroyed bomb compares equal to null in Unity, so the view stops updating and keeps
		// its last state.
		if(bomb == null)
		{
			return;
		}
		
		if (!!bomb)
        {
            if (fadeByDist > 0.0f)
            {
                float distSqr = Vector3.SqrMagnitude(this.transform.position - Stage.instance.gameCamera.transform.position);
                // Alpha falls linearly with squared distance and is capped at 0.667; with
                // fadeByDist 100, a camera 50 away gives 2500/10000 = 0.25 and alpha 0.75 × 0.667
                // ≈ 0.5, and at 100 or more alpha is 0.
                float alpha = (1.0f - Mathf.Clamp01(distSqr / (fadeByDist * fadeByDist))) * 0.667f;

                // A hidden canvas skips UpdateBar, so the bar only refreshes while visible.
                if (alpha <= 0.0f)
                {
                    if (canvas.enabled)
                    {
                        canvas.enabled = false;
                    }
                }
                else
                {
                    if (!canvas.enabled)
                    {
                        canvas.enabled = true;
                    }

                    canvasGroup.alpha = alpha;

                    UpdateBar();
                }
            }
            else
            {
                UpdateBar();
            }
        }
        else if (canvas.enabled)
        {
            canvas.enabled = false;
        }
    }

    void UpdateBar()
    {
        // For a 3-second fuse with 1.5 seconds left this gives 0.5, so the slider sits halfway and
        // the text reads 50%.
        float bombHealthPercent = time / maxTime;

        if (damageSlider != null)
        {
            damageSlider.value = bombHealthPercent;
        }

        if (damageText != null)
        {
            damageText.text = Mathf.RoundToInt(bombHealthPercent * 100.0f) + "%";
        }
    }
	IEnumerator StartBombCountdown()
	{
		float totalTime = time;
		while (totalTime > 0f) 
		{
			// time is written before this frame's delta is subtracted, so it only ever holds
			// positive values and keeps the last one after the loop ends.
			time = totalTime;
			totalTime = totalTime - Time.deltaTime;
			yield return null;
		}
		yield return null;
		
	} 
}
