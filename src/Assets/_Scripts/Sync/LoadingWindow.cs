using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// The loading window with a message that SyncManager shows while it syncs and checks the connection; created on first use, on a
// canvas of its own over the others, with the built-in font.
public class LoadingWindow : MonoBehaviour
{
	private static LoadingWindow _instance;
	public static LoadingWindow instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("LoadingWindow");
				Canvas canvas = go.AddComponent<Canvas>();
				canvas.renderMode = RenderMode.ScreenSpaceOverlay;
				// The highest sorting order, so it draws over every other overlay canvas.
				canvas.sortingOrder = short.MaxValue;
				_instance = go.AddComponent<LoadingWindow>();
				_instance.text = go.AddComponent<Text>();
				_instance.text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
				// Kept across scene loads, so one window serves every scene.
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public Text text;

	public void Enable(bool enable)
	{
		// Stops a pending HideAfter, so an older timer cannot hide a newer message.
		StopAllCoroutines();
		gameObject.SetActive(enable);
	}

	public void ShowText(string message)
	{
		Enable(true);
		text.text = message;
	}

	// Shows the message, then hides the window after the seconds.
	public void ShowText(string message, float hideAfterSeconds)
	{
		ShowText(message);
		StartCoroutine(HideAfter(hideAfterSeconds));
	}

	IEnumerator HideAfter(float seconds)
	{
		// Real time, so the window still hides while Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(seconds);
		Enable(false);
	}
}
