using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
[ExecuteInEditMode]
public class SortingLayerSetter : MonoBehaviour {
    public string layerName = "default";
    public int layerId;
    public int sortingOrder;

    private void OnEnable()
    {
        MeshRenderer r = GetComponent<MeshRenderer>();

        if (r != null)
        {
			if (!string.IsNullOrEmpty(layerName))
			{
				r.sortingLayerName = layerName;
			}
			else
			{
				r.sortingLayerID = layerId;
			}
            r.sortingOrder = sortingOrder;
        }
    }
}
