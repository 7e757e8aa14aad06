/*
 * Shows a health bar and percentage for one ITargettable entity and fades it by camera distance.
 * LinkTo subscribes to the entity's destruction event, whose handler unsubscribes and deactivates
 * this view, and OnDestroy unsubscribes as well. Each frame, Update hides the canvas when the
 * entity cannot be damaged, has no hp or the camera is beyond fadeByDist; otherwise it sets the
 * alpha and refreshes the slider and text.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AgentHealthView : MonoBehaviour
{
    public GameEntity agent;

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Text damageText;

    [SerializeField]
    private Slider damageSlider;

    /// <summary>
    /// Cached cast of agent, set only by LinkTo; Update does nothing while it is null.
    /// </summary>
    private ITargettable _agent;

    /// <summary>
    /// Zero or less turns distance fading off, which leaves the bar at alpha 1.
    /// </summary>
    [SerializeField]
    private float fadeByDist = 100f;

    void Awake()
    {
        if (agent != null)
            LinkTo(agent);

        // Passing false changes only the fill direction and leaves the RectTransform layout
        // unflipped.
        damageSlider.SetDirection(Slider.Direction.LeftToRight, false);

        Transform[] childTransforms = this.gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in childTransforms)
        {
            child.gameObject.layer = Constants.layerHealthBars; // set layer to ui so it gets rendered in the UI camera
        }
    }

    public void LinkTo(GameEntity newAgent)
    {
        // Entities that do not implement ITargettable are logged and rejected, and any existing
        // link is left as it was.
        if (newAgent is ITargettable)
        {
            this.agent = newAgent;
            _agent = (ITargettable)this.agent;
            this.agent.onEntityDestroyed += OnAgentDestroyed;
        }
        else
        {
            Debug.LogError("Cannot link health view to this entity");
        }
    }

    private void OnAgentDestroyed(object sender, EntityEventArgs args)
    {
        agent.onEntityDestroyed -= OnAgentDestroyed;
        agent = null;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (agent != null)
        {
            agent.onEntityDestroyed -= OnAgentDestroyed;
            agent = null;
        }
    }

    void Update()
    {
        if (_agent == null)
            return;

        if (_agent.isDamagable)
        {
            float fade = 1f;
            if (_agent.hp <= 0f)
            {
                fade = 0f;
            }
            else if (fadeByDist > 0f)
            {
                // check if camera is within our fade distance..
                var distsqr = Vector3.SqrMagnitude(transform.position - Stage.instance.gameCamera.transform.position);
                // Fade falls off with squared distance and is capped at 0.667: with fadeByDist 100
                // and the camera 50 units away, 2500/10000 = 0.25 gives about 0.5, and at 100
                // units or more it is 0, which disables the canvas.
                fade = (1f - Mathf.Clamp01(distsqr / (fadeByDist * fadeByDist))) * 0.667f;
            }

            if (fade <= 0f)
            {
                // enabled is written only when it changes.
                if (canvas.enabled)
                    canvas.enabled = false;
            }
            else
            {
                if (!canvas.enabled)
                    canvas.enabled = true;

                canvasGroup.alpha = fade;
                UpdateBar();
            }
            
            
        }
        else
        {
            if (canvas.enabled)
                canvas.enabled = false;
        }
    }

    private void UpdateBar()
    {
        // For example, hp 30 of maxHP 120 gives 0.25, shown as "25%".
        var h = _agent.hp / _agent.maxHP;
        if (damageSlider != null)
            damageSlider.value = h;

        if (damageText != null)
            damageText.text = (Mathf.RoundToInt(h * 100)).ToString() + "%";
    }
}
