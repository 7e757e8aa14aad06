/*
 * Keeps one browser-style history of pages, shared by every subclass through static fields.
 * Navigate drops any forward entries, appends the page and then shows it. Back and forward only
 * move the pointer and redisplay the target through NavigateNoHistory, so the list itself stays
 * unchanged. Subclasses must override NavigateToSelf to show themselves, and can override
 * ShouldNavigateToSelf to block a visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class NavigationPage : MonoBehaviour
{
	[SerializeField, Header("Standard Animation GameObject when showing")]
	protected GameObject fadeOverlay;
	/// <summary>
	/// The list is static, so it lives beyond any single page or scene until ClearHistory resets it
	/// along with the pointer.
	/// </summary>
	protected static List<NavigationPage> navigationHistory = new List<NavigationPage>();
	/// <summary>
	/// Index into navigationHistory of the page currently shown.
	/// </summary>
	protected static int navigationPointer = 0;

	public static NavigationPage Current
	{
		get
		{
			if (navigationHistory == null || navigationHistory.Count == 0 || navigationPointer > navigationHistory.Count || navigationPointer < 0)
				return null;
			
			return navigationHistory[navigationPointer];
		}
	}

	public static void ClearHistory()
	{
		navigationHistory.Clear();
		navigationPointer = 0;
	}

	public static void ReNavigateToCurrent()
	{
		navigationHistory[navigationPointer].NavigateNoHistory();
	}

	protected virtual void Awake()
	{
	}

	public static void NavigateBackStatic()
	{
		// At the first entry, or with an empty history, going back does nothing and plays no
		// sound.
		if (navigationPointer <= 0)
		{
			return;
		}

		if (FindObjectOfType<UISound>() != null)
		{
			FindObjectOfType<UISound>().PlaySound(UISFX.BackButtonPress);
		}
		else
		{
			Debug.LogError("UISound not found.\n");
		}

		// The pointer moves even if the target page then refuses to show itself.
		navigationPointer--;
		navigationHistory[navigationPointer].NavigateNoHistory();
	}

	public static void NavigateForwardStatic()
	{
		// Example: with 3 entries and the pointer at 2, forward returns at once.
		if (navigationPointer >= navigationHistory.Count - 1)
		{
			return;
		}

		navigationPointer++;
		navigationHistory[navigationPointer].NavigateNoHistory();
	}

	public virtual void NavigateBack()
	{
		NavigateBackStatic();
	}

	public virtual void NavigateForward()
	{
		NavigateForwardStatic();
	}

	public virtual void NavigateNoHistory()
	{
		if (!ShouldNavigateToSelf())
		{
			return;
		}
		NavigateToSelf();
	}

	public void Navigate()
	{
		if (!ShouldNavigateToSelf())
		{
			return;
		}

		//If you navigated back to a previous point in the history and are navigating somewhere new. Assume invalidity of later history and remove stuff after your current position in the history.
		if (navigationPointer < navigationHistory.Count - 1)
		{
			// Example: history [A,B,C,D] with the pointer at 1 removes 2 entries from index 2,
			// which leaves [A,B].
			navigationHistory.RemoveRange(navigationPointer + 1, navigationHistory.Count - (navigationPointer + 1));
		}

		//you shouldn't place the same thing in as the previous history
		if (navigationHistory.Count <= 0 || navigationHistory[navigationHistory.Count - 1] != this)
		{
			navigationHistory.Add(this);
		}

		// The pointer ends on the last entry whether or not this page was appended.
		navigationPointer = navigationHistory.Count - 1;

		NavigateToSelf();

		// The overlay is turned on only by a new navigation, not by back or forward.
		if (fadeOverlay != null)
		{
			if (!fadeOverlay.activeSelf)
			{
				fadeOverlay.SetActive(true);
			}
		}
	}

	protected virtual bool ShouldNavigateToSelf()
	{
		return true;
	}

	protected virtual void NavigateToSelf()
	{
		throw new Exception("Do not use the default implementation of NavigationPage.NavigateToSelf(). Override it!");
	}
}
