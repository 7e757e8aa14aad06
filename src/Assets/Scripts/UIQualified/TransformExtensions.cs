using UnityEngine;

public static class TransformExtensions
{
	/// Back to its parent's origin: no local offset, rotation or scale.
	public static void ResetTransformLocally(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	/// Puts the object and its children, down to maxDepth levels, on the layer.
	public static void SetLayerRecursive(this Transform t, int layer, int maxDepth)
	{
		t.gameObject.layer = layer;
		if (maxDepth <= 0) return;
		foreach (Transform child in t)
			child.SetLayerRecursive(layer, maxDepth - 1);
	}
}
