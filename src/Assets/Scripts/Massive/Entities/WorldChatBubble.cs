using UnityEngine;
using UnityEngine.UI;

// A chat bubble shown in the world over a speaker, with the line it shows.
public class WorldChatBubble : MonoBehaviour
{
	public Text bubbleText;
	[System.NonSerialized] public int lineIx = -1;

	public void Display(string text)
	{
		bubbleText.text = text;
	}
}
