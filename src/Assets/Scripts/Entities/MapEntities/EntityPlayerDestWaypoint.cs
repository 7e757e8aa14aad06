/*
 * Shows an optional effect object under a waypoint entity and keeps it active only while the
 * entity is on. Start loads the resource named in specialFXResourceToDisplay once, puts it at the
 * entity's local origin, and OnValueChanged then switches it on or off whenever the on value
 * changes.
 */
using UnityEngine;

public class EntityPlayerDestWaypoint : GameEntity 
{
    #region Public Configurable Properties
    public string specialFXResourceToDisplay;
    #endregion
    #region Public Properties

    public AudioClip soundOnPlayerReached;
    #endregion

    #region Protected Properties


    protected GameObject specialFXGameObject;
    #endregion

    #region Monobehaviour Lifecycle

    protected override void OnValueChanged(bool newValue)
    {
        base.OnValueChanged(newValue);

        // The effect object exists only after Start has created it, so a change before then, or
        // with no resource name set, has nothing to switch.
        if (specialFXGameObject != null)
        {
            specialFXGameObject.SetActive(newValue);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Only need to instantiate the FX for the first instance of this thing
        if (specialFXGameObject == null)
        {
            if (specialFXResourceToDisplay != null && specialFXResourceToDisplay.Length > 0)
            {
                specialFXGameObject = Instantiate(Resources.Load(specialFXResourceToDisplay)) as GameObject;
                specialFXGameObject.transform.parent = transform;
                specialFXGameObject.transform.localPosition = Vector3.zero;
                specialFXGameObject.transform.localRotation = Quaternion.identity;
                // This matches the on value at creation time, because OnValueChanged only handles
                // later changes.
                specialFXGameObject.SetActive(on);
            }
        }
    }

    GUIStyle style = new GUIStyle();
    void OnEnable()
    {
        style.fontStyle = FontStyle.Bold;
        style.fontSize = 10;
        style.normal.textColor = Color.white;
    }

    void OnDrawGizmosSelected()
    {
        if (this.enabled)
        {
            // A wire sphere of radius 1 is drawn at the waypoint, only while it is selected in the
            // editor and the component is enabled.
            Gizmos.DrawWireSphere(transform.position, 1.0f);
        }
    }

    #endregion
}
