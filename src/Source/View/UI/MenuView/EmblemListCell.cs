using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// cache of ui data for each emblem in the list
/// </summary>
public class EmblemListCell : MonoBehaviour
{
    public Button button;
    public RawImage image;
    public GameObject loadingGO;

    /// <summary>
    /// Its asset name is looked up in each loaded bundle.
    /// </summary>
    public TankSkinData emblemData;
}
