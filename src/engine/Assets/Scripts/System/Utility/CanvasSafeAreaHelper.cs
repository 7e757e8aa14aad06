/*
 * Fits a child RectTransform named SafeArea to the screen's horizontal safe area once at Start,
 * turning Screen.safeArea pixels into anchors from 0 to 1 relative to the first display's size.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasSafeAreaHelper : MonoBehaviour
{
    private Canvas canvas;
    private RectTransform safeAreaTransform;

    void Start()
    {
        canvas = GetComponent<Canvas>();
        safeAreaTransform = transform.Find("SafeArea") as RectTransform;
        ApplySafeArea();
    }

    void ApplySafeArea()
    {
        var safeArea = Screen.safeArea;
        var display = Display.displays[0];
        var screenSize = new Vector2Int(display.systemWidth, display.systemHeight);

        // For a safe area starting at x 132 and 2172 wide on a 2436-wide display, anchors run from
        // 132/2436 ≈ 0.054 to 2304/2436 ≈ 0.946.
        var anchorMin = safeArea.position;
        var anchorMax = safeArea.position + safeArea.size;
        anchorMin.x /= screenSize.x;
        anchorMin.y /= screenSize.y;
        anchorMax.x /= screenSize.x;
        anchorMax.y /= screenSize.y;

        // Vertical insets are dropped, so the area always spans the full height.
        anchorMin.y = 0;
        anchorMax.y = 1;

        safeAreaTransform.anchorMin = anchorMin;
        safeAreaTransform.anchorMax = anchorMax;
    }
}
