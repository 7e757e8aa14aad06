// The menu's entry popups, its overlay pages and the shop's popups, as the scene "menu" and the Resources prefabs would hold them:
// the login bonus calendars, the present box, the emblem gallery, the insect collection, credits, the promo events with their
// leaderboards and the side menu (Build, before MenusManager is wired), and the popups that the code loads by name (Register), with the
// news site and the skin bundles that these pages read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Register installs factories for the popups loaded by name, a canned answer for the news address
/// and the emblem bundle. Build creates the menu pages under the MenusManager and stores each page
/// in one of its fields. The prefab factories run only when their path is loaded.
/// </summary>
public static class MenuPopups
{
	/// The news site's answer (the address is "NewsURL" of the texts): posts in the WordPress form the news popup reads.
	const string News = "[{\"id\":2,\"date\":\"2026-04-01T00:00:00\",\"status\":\"publish\",\"type\":\"news\",\"acf\":{\"title_en\":\"Spring event\","
		+ "\"excerpt_en\":\"Ants &amp; hornets in the garden\",\"content_en\":\"Capture the spring insects for a new emblem.\",\"title_ja\":\"\",\"excerpt_ja\":\"\",\"content_ja\":\"\"}},"
		+ "{\"id\":1,\"date\":\"2026-03-01T00:00:00\",\"status\":\"publish\",\"type\":\"news\",\"acf\":{\"title_en\":\"Welcome\","
		+ "\"excerpt_en\":\"UNTANKED is out\",\"content_en\":\"Thank you for playing.\",\"title_ja\":\"\",\"excerpt_ja\":\"\",\"content_ja\":\"\"}}]";

	public static void Register()
	{
		Engine.RegisterPrefab("NewsPopup", NewsPopup);
		Engine.RegisterPrefab("LevelUpPopup", LevelUpPopup);
		Engine.RegisterPrefab("PremiumCurrencyPopup", PremiumCurrencyPopup);
		// The three shop popups share CurrencyPopup; it returns the component, so .gameObject
		// turns it into what the factory must return.
		Engine.RegisterPrefab("PremiumToCoinPopup", () => CurrencyPopup<PremiumToCoinPopup>("PremiumToCoinPopup").gameObject);
		Engine.RegisterPrefab("PremiumToStaminaPopup", () => CurrencyPopup<PremiumToStaminaPopup>("PremiumToStaminaPopup").gameObject);
		Engine.RegisterPrefab("PurchaseDartPacksPopup", () => CurrencyPopup<PurchaseDartPacksPopup>("PurchaseDartPacksPopup").gameObject);
		// The key is the localized "NewsURL" text, so the common strings must be readable when
		// Register runs. A request to that address gets the News constant back.
		UnityWebRequest.servers[Language.Get("NewsURL", LocalizationSheet.CommonStrings)] = () => News;
		// The skins' bundle: each emblem's texture under its asset name, and the events' emblem and ribbon.
		AssetBundle.Register("emblems", new[] { "EMBLEM_star", "emblem_EMBLEM_star.png", "ribbon_EMBLEM_star.png" }
			.Select(asset => new Texture2D(64, 64) { name = asset }).ToArray());
	}

	/// The issue-9 pages of the menu, each with its cells, lists and buttons; MenuScene.Wire fills the rest.
	public static void Build(MenusManager menus)
	{
		Transform m = menus.transform;
		// The daily and event login bonus pages come from the same builder and differ only in
		// their object name.
		menus.loginBonus = LoginBonus("loginBonus", m);
		menus.loginBonusEvent = LoginBonus("loginBonusEvent", m);
		menus.presentBox = PresentBox(m);
		// The present box's button carries the badge of new presents.
		menus.constantBtnPresentBox = Button("constantBtnPresentBox", m, "Presents");
		// The badge is a child of the button, so it shows on top of the button.
		NewPresentIndicator badge = Scenes.Make("NewPresents", menus.constantBtnPresentBox.transform, ui: true).AddComponent<NewPresentIndicator>();
		// Wire returns the badge it filled, so a click on the button also reaches
		// OnPresentBoxClicked.
		menus.constantBtnPresentBox.onClick.AddListener(MenuScene.Wire(badge).OnPresentBoxClicked);
		menus.emblem = Emblem(m);
		menus.insectCollection = Collection(m);
		menus.credits = MenuScene.Wire(Scenes.Make("credits", m, ui: true).AddComponent<CreditsController>());
		Scenes.Label("Text", menus.credits.transform, "UNTANKED");
		menus.promoEvents = PromoEvents(m);
		// The side menu's buttons below are bound straight to MenusManager methods, not to the
		// panel.
		menus.offCanvasPanel = MenuScene.Wire(Scenes.Make("offCanvasPanel", m, ui: true).AddComponent<OffCanvasPanelController>());
		// The credits and the events have no button of the code's own; the side menu holds them.
		Scenes.ButtonLabel("creditsBtn", menus.offCanvasPanel.transform, menus.PopupCredits).text = "Credits";
		Scenes.ButtonLabel("promoEventsBtn", menus.offCanvasPanel.transform, menus.PopUpPromoEvents).text = "Events";
	}

	// --- Pages ---

	static LoginBonusController LoginBonus(string name, Transform parent)
	{
		LoginBonusController page = Scenes.Make(name, parent, ui: true).AddComponent<LoginBonusController>();
		// Range(1, 7) yields 1 through 7, which gives seven cells named Day1 to Day7. Each cell is
		// wired before the list is stored. The page is wired last, so the list is already in place
		// when it is.
		Scenes.Set(page, "cellList", Enumerable.Range(1, 7).Select(day => MenuScene.Wire(Scenes.Make("Day" + day, page.transform, ui: true).AddComponent<LoginBonusCell>())).ToList());
		return MenuScene.Wire(page);
	}

	static PresentBoxController PresentBox(Transform parent)
	{
		PresentBoxController page = Scenes.Make("presentBox", parent, ui: true).AddComponent<PresentBoxController>();
		GameObject list = Scenes.Make("list", page.transform, ui: true);
		PresentBoxCell cell = Scenes.Make("Present", list.transform, ui: true).AddComponent<PresentBoxCell>();
		// ButtonLabel returns the button's Text. Its parent is the button object, which is why the
		// next field takes transform.parent.gameObject. The same step appears for
		// acceptAllButtonObj, the ranking row and btnClose.
		Text accept = Scenes.ButtonLabel("AcceptButton", cell.transform, cell.OnClickAccept);
		accept.text = "Accept";
		Scenes.Set(cell, "acceptButtonObj", accept.transform.parent.gameObject);
		// One cell is both the sample the page copies and the only entry in its starting cell
		// list.
		Scenes.Set(page, "sampleCell", MenuScene.Wire(cell));
		Scenes.Set(page, "cellList", new List<PresentBoxCell> { cell });
		Text acceptAll = Scenes.ButtonLabel("AcceptAllButton", page.transform, page.OnClickAcceptAllGifts);
		acceptAll.text = "Accept all";
		Scenes.Set(page, "acceptAllButtonObj", acceptAll.transform.parent.gameObject);
		Scenes.Set(page, "boxIsEmptyLbl", Scenes.Label("boxIsEmptyLbl", page.transform, "No presents").gameObject);
		return MenuScene.Wire(page);
	}

	static EmblemController Emblem(Transform parent)
	{
		EmblemController page = Scenes.Make("emblem", parent, ui: true).AddComponent<EmblemController>();
		// Prefab registers the builder first and then loads it, so the field holds the object
		// built from that path.
		page.emblemCellPrefab = Prefab("menu/EmblemCell", () => MenuScene.Wire(Scenes.Make("EmblemCell", null, ui: true).AddComponent<EmblemListCell>()).gameObject);
		return MenuScene.Wire(page);
	}

	static CollectionPopup Collection(Transform parent)
	{
		CollectionPopup page = Scenes.Make("insectCollection", parent, ui: true).AddComponent<CollectionPopup>();
		Transform t = page.transform;
		GameObject list = Scenes.Make("listView", t, ui: true), detail = Scenes.Make("detailView", t, ui: true), image = Scenes.Make("imageView", t, ui: true);
		Scenes.Set(page, "listView", list);
		Scenes.Set(page, "detailView", detail);
		Scenes.Set(page, "imageView", image);
		// A grid a kind of insect, numbered as InsectType.
		int kinds = UnitSettingsDatabase.instance.enemies.Max(e => (int)e.insectType) + 1;
		// The grid count is the highest insectType plus one, so a grid's index equals the
		// InsectType value. For example, a highest type of 3 gives Grid0 to Grid3.
		// UnitSettingsDatabase.instance must be loaded first, and an empty enemies list makes Max
		// throw.
		Scenes.Set(page, "groupGrids", Enumerable.Range(0, kinds).Select(k => Scenes.Make("Grid" + k, list.transform, ui: true).AddComponent<GridLayoutGroup>()).ToArray());
		Scenes.Set(page, "cellPrefab", Prefab("menu/CollectionCell", () =>
		{
			GameObject cell = Scenes.Make("CollectionCell", null, ui: true);
			cell.AddComponent<Button>();
			return MenuScene.Wire(cell.AddComponent<CollectionCell>()).gameObject;
		}));
		// The "detailView" and "imageView" fields hold the objects, while the underscored fields
		// hold the components added to those same objects.
		Scenes.Set(page, "_detailView", MenuScene.Wire(detail.AddComponent<CollectionDetailView>()));
		Scenes.Set(page, "_imageView", MenuScene.Wire(image.AddComponent<CollectionImageView>()));
		// These buttons move the popup between the list, detail and image views. The photo and
		// list buttons sit on the detail view and the back button on the image view.
		Scenes.ButtonLabel("ImageButton", detail.transform, page.ShowImageView).text = "Photo";
		Scenes.ButtonLabel("ListButton", detail.transform, page.ShowListView).text = "Back";
		Scenes.ButtonLabel("DetailButton", image.transform, page.ShowDetailView).text = "Back";
		Scenes.ButtonLabel("CloseButton", t, page.CloseCollectionPopup).text = "Close";
		return MenuScene.Wire(page);
	}

	static PromoEventsController PromoEvents(Transform parent)
	{
		PromoEventsController page = Scenes.Make("promoEvents", parent, ui: true).AddComponent<PromoEventsController>();
		Transform t = page.transform;
		GameObject list = Scenes.Make("eventListParentObj", t, ui: true);
		Scenes.Set(page, "eventListParentObj", list);
		ToggleGroup tabs = list.AddComponent<ToggleGroup>();
		Toggle current = Scenes.Make("CurrentEvents", list.transform, ui: true).AddComponent<Toggle>(), past = Scenes.Make("PastEvents", list.transform, ui: true).AddComponent<Toggle>();
		// Both tabs share one ToggleGroup, so turning one on turns the other off.
		current.group = past.group = tabs;
		current.isOn = true;
		// The listeners are added after current.isOn is set, so setting it does not call
		// ToggleCurrentEvents during the build.
		current.onValueChanged.AddListener(page.ToggleCurrentEvents);
		past.onValueChanged.AddListener(page.TogglePassEvents);
		PromoEventCell cell = Scenes.Make("Event", list.transform, ui: true).AddComponent<PromoEventCell>();
		Scenes.ButtonLabel("LeaderboardButton", cell.transform, cell.OnClickShowLeaderboard).text = "Ranking";
		Scenes.Set(page, "sampleCell", MenuScene.Wire(cell));
		Scenes.Set(page, "cellList", new List<PromoEventCell> { cell });
		// ButtonLabel with no parent and no action makes a free-standing button. Its object
		// becomes the row prefab, and both ranking controllers share it.
		GameObject row = Prefab("menu/RankingRow", () => Scenes.ButtonLabel("RankingRow", null, null).transform.parent.gameObject);
		var byTank = Scenes.Make("rankingByTankParentObj", t, ui: true).AddComponent<PromoEventsTankRankingController>();
		byTank.rowPrefab = row;
		Scenes.Set(page, "rankingByTankParentObj", MenuScene.Wire(byTank).gameObject);
		var ranking = Scenes.Make("rankingParentObj", t, ui: true).AddComponent<PromoEventsRankingController>();
		ranking.rowPrefab = row;
		Scenes.Set(page, "rankingParentObj", MenuScene.Wire(ranking).gameObject);
		Scenes.ButtonLabel("CloseButton", t, page.OnClickClose).text = "Close";
		return MenuScene.Wire(page);
	}

	// --- Prefabs loaded by name ---

	static GameObject NewsPopup()
	{
		NewsPopup popup = Scenes.Make("NewsPopup", null, ui: true).AddComponent<NewsPopup>();
		// Each panel holds its own controls.
		Transform error = Panel(popup, "errorParentObject"), list = Panel(popup, "newsListParent"), detail = Panel(popup, "detailedPostViewParent");
		Scenes.Set(popup, "errorText", Scenes.Label("errorText", error, ""));
		Scenes.Set(popup, "retryButton", Button("retryButton", error, "Retry"));
		Scenes.Set(popup, "grid", Scenes.Make("grid", list, ui: true).AddComponent<GridLayoutGroup>());
		Scenes.Set(popup, "backBtn", Button("backBtn", detail, "Back"));
		Scenes.Set(popup, "headerTxt", Scenes.Label("headerTxt", detail, ""));
		Scenes.Set(popup, "bodyTxt", Scenes.Label("bodyTxt", detail, ""));
		Scenes.Set(popup, "closeBtn", Button("closeBtn", popup.transform, "Close"));
		// The row prefab's path sits under the popup's name. Each row is a clickable button with a
		// Title and an Excerpt label.
		Scenes.Set(popup, "rowPrefab", Prefab("NewsPopup/rowPrefab", () =>
		{
			GameObject row = Scenes.Make("NewsRow", null, ui: true);
			row.AddComponent<Button>();
			Scenes.Label("Title", row.transform, "");
			Scenes.Label("Excerpt", row.transform, "");
			return row;
		}));
		return MenuScene.Wire(popup).gameObject;
	}

	static GameObject LevelUpPopup()
	{
		LevelUpPopup popup = Scenes.Make("LevelUpPopup", null, ui: true).AddComponent<LevelUpPopup>();
		VerticalLayoutGroup list = Scenes.Make("rewardList", popup.transform, ui: true).AddComponent<VerticalLayoutGroup>();
		// The reward row sample is a child of the list itself, and a Footer follows it in the
		// layout.
		GameObject row = Scenes.Make("RewardRow", list.transform, ui: true);
		Scenes.Label("Name", row.transform, "");
		Scenes.Label("Amount", row.transform, "");
		Scenes.Make("Footer", list.transform, ui: true);
		Scenes.Set(popup, "rewardList", list);
		Scenes.Set(popup, "rewardRowPrefab", row);
		// btnClose holds the button object behind Button1, and taps on it call OnButton1Tap.
		Scenes.Set(popup, "btnClose", Scenes.ButtonLabel("Button1", popup.transform, popup.OnButton1Tap).transform.parent.gameObject);
		return MenuScene.Wire(popup).gameObject;
	}

	static GameObject PremiumCurrencyPopup()
	{
		PremiumCurrencyPopup popup = CurrencyPopup<PremiumCurrencyPopup>("PremiumCurrencyPopup");
		// The legal buttons are added after CurrencyPopup has already wired the popup.
		Scenes.ButtonLabel("LegalButton1", popup.transform, popup.OnLegalButton1Tap).text = "Specified commercial transactions";
		Scenes.ButtonLabel("LegalButton2", popup.transform, popup.OnLegalButton2Tap).text = "Payment services";
		return popup.gameObject;
	}

	/// A shop popup: a grid of rows (a button, icon, name and cost each) and the close button.
	static T CurrencyPopup<T>(string name) where T : TankGameCurrencyPopup
	{
		T popup = Scenes.Make(name, null, ui: true).AddComponent<T>();
		// Each shop popup registers a row prefab under its own name, so the three popups get three
		// separate row prefabs.
		Scenes.Set(popup, "rowPrefab", Prefab(name + "/rowPrefab", () => MenuScene.Wire(Scenes.Make("Row", null, ui: true).AddComponent<CurrencyPopupRow>()).gameObject));
		Scenes.ButtonLabel("CloseButton", popup.transform, popup.OnCloseButtonTap).text = "Close";
		return MenuScene.Wire(popup);
	}

	/// <summary>
	/// The component must have a field with the given name, because Set writes the new child into
	/// it.
	/// </summary>
	static Transform Panel(Component c, string field)
	{
		GameObject panel = Scenes.Make(field, c.transform, ui: true);
		Scenes.Set(c, field, panel);
		return panel.transform;
	}

	/// <summary>
	/// No click action is bound here. Callers bind one themselves, as the present box button does,
	/// or leave it to the popup. GetComponentInParent finds the Button on the label's parent.
	/// </summary>
	static Button Button(string name, Transform parent, string label)
	{
		Text text = Scenes.ButtonLabel(name, parent, null);
		text.text = label;
		return text.GetComponentInParent<Button>();
	}

	/// <summary>
	/// The registration must come before Resources.Load, because the load builds from that path.
	/// </summary>
	static GameObject Prefab(string path, Func<GameObject> build)
	{
		Engine.RegisterPrefab(path, build);
		return Resources.Load<GameObject>(path);
	}
}
