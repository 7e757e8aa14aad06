/*
 * OnEnable registers the two named axes if they are missing and keeps references to them. A press
 * records the drag origin and times taps, a drag writes the clamped offset to both axes, and
 * releasing or disabling sets both to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

// The HUD's on-screen stick: dragging it from where it was touched sets CrossPlatformInput's two axes (-1..1 over its
// movement range), lifting it lets go, and two touches close together are a double tap.
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public int MovementRange = 100;
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";
	public float doubleTapTime = 0.3f;

	public event System.Action OnDoubleTap;

	private Vector2 startPos;
	private float lastTapTime = -1f;
	private CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis;
	private CrossPlatformInputManager.VirtualAxis verticalVirtualAxis;

	void OnEnable()
	{
		if (!CrossPlatformInputManager.AxisExists(horizontalAxisName))
		{
			CrossPlatformInputManager.RegisterVirtualAxis(new CrossPlatformInputManager.VirtualAxis(horizontalAxisName));
		}
		if (!CrossPlatformInputManager.AxisExists(verticalAxisName))
		{
			CrossPlatformInputManager.RegisterVirtualAxis(new CrossPlatformInputManager.VirtualAxis(verticalAxisName));
		}
		// The references are fetched after registration, so both fields point at registered axes
		// even when this object created them.
		horizontalVirtualAxis = CrossPlatformInputManager.VirtualAxisReference(horizontalAxisName);
		verticalVirtualAxis = CrossPlatformInputManager.VirtualAxisReference(verticalAxisName);
	}

	void OnDisable()
	{
		UpdateVirtualAxes(Vector2.zero);
	}

	void UpdateVirtualAxes(Vector2 delta)
	{
		// The division maps the clamped pixel offset onto -1..1. With a range of 100, a drag 150
		// right and 40 down clamps to (100, -40) and gives (1, -0.4).
		delta /= MovementRange;
		horizontalVirtualAxis.Update(delta.x);
		verticalVirtualAxis.Update(delta.y);
	}

	public void OnPointerDown(PointerEventData data)
	{
		startPos = data.position;
		// Unscaled time keeps tap timing running while timeScale is 0. A lastTapTime of -1 means
		// no first tap is waiting.
		if (lastTapTime >= 0f && Time.unscaledTime - lastTapTime <= doubleTapTime)
		{
			// Clearing here makes a third quick tap start a new pair instead of firing a second
			// double tap.
			lastTapTime = -1f;
			if (OnDoubleTap != null) OnDoubleTap();
		}
		else
		{
			lastTapTime = Time.unscaledTime;
		}
	}

	public void OnDrag(PointerEventData data)
	{
		Vector2 delta = data.position - startPos;
		delta.x = Mathf.Clamp(delta.x, -MovementRange, MovementRange);
		delta.y = Mathf.Clamp(delta.y, -MovementRange, MovementRange);
		UpdateVirtualAxes(delta);
	}

	public void OnPointerUp(PointerEventData data)
	{
		UpdateVirtualAxes(Vector2.zero);
	}
}
