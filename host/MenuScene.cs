// The scene "menu", built from the game's real components as the Unity editor's scene file would hold them: MenusManager with
// every page it names, the counters in the header, and the prefabs that the pages' lists instantiate.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MenuScene
{
	/// <summary>
	/// Registers the "menu" scene's builder and the prefabs its pages instantiate at run time, then
	/// has the popup and multiplayer parts register theirs. The event bundle holds two pages with
	/// two missions each, so it covers missions 0 to 3.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("menu", Menu);
		// The spring event's bundle: its event missions' pages, two missions a page.
		AssetBundle.Register("event_spring", Prefab("event_spring/mission_pages", () =>
		{
			EventMissionPages pages = Scenes.Make("mission_pages", null, ui: true).AddComponent<EventMissionPages>();
			// The pages are built under the prefab's own root, so the bundle's object carries them
			// as children.
			pages.orderedPages = new[] { EventMissionPage(pages.transform, 0), EventMissionPage(pages.transform, 1) };
			return pages;
		}).gameObject);
		Engine.RegisterPrefab("NewsPopup", () => Wire(Scenes.Make("NewsPopup", null, ui: true).AddComponent<NewsPopup>()).gameObject);
		MenuPopups.Register();
		MultiplayerScenes.Register();
	}

	/// <summary>
	/// The EventSystem is made before the canvas so that the UI built below has one to route
	/// pointer events through.
	/// </summary>
	static void Menu()
	{
		Scenes.Make("EventSystem", null).AddComponent<EventSystem>();
		GameObject canvas = Scenes.Make("Canvas", null, ui: true);
		canvas.AddComponent<Canvas>();
		Transform t = canvas.transform;

		// The header's counters.
		GameObject header = Scenes.Make("Header", t, ui: true);
		Wire(Scenes.Make("Nickname", header.transform, ui: true).AddComponent<CachedNicknameView>());
		Transform exp = Wire(Scenes.Make("Exp", header.transform, ui: true).AddComponent<CachedExpView>()).transform;
		Wire(Scenes.Make("ExpDetail", exp, ui: true).AddComponent<DetailPopover_EXP>());
		Wire(Scenes.Make("ScoreBonusDetail", exp, ui: true).AddComponent<DetailPopover_BonusScore>());
		Wire(Scenes.Make("Coins", header.transform, ui: true).AddComponent<CachedCoinsView>());
		Wire(Scenes.Make("Premium", header.transform, ui: true).AddComponent<CachedPreiumCurrencyView>());
		var darts = Scenes.Make("Darts", header.transform, ui: true).AddComponent<CachedDartCountView>();
		Wire(darts);
		var stamina = Scenes.Make("Stamina", header.transform, ui: true).AddComponent<CachedStaminaView>();
		// These are set before Wire(stamina) because Wire leaves strings and arrays alone. Many
		// gives five Animators named StaminaGraphic0 to StaminaGraphic4.
		Scenes.Set(stamina, "animatorBoolKeyName", "On");
		Scenes.Set(stamina, "staminaGraphics", Many<Animator>("StaminaGraphic", stamina.transform, 5));
		Wire(stamina);
		Wire(Scenes.Make("Tank", header.transform, ui: true).AddComponent<CachedSelectedTankView>());
		// ButtonLabel hands back the button's label; the listener asks whichever page is current
		// to go back.
		Scenes.ButtonLabel("BackButton", t, () => NavigationPage.Current.NavigateBack()).text = "Back";

		// Every page is assigned to MenusManager before Wire(menus). Wire only fills references
		// that are still empty, so it keeps these pages and does not add placeholder children for
		// them.
		MenusManager menus = Scenes.Make("Menus", t, ui: true).AddComponent<MenusManager>();
		Transform m = menus.transform;
		menus.home = Home(m);
		menus.gameStart = GameStart(m);
		menus.garage = Garage(m);
		menus.changeSkill = ChangeSkill(m);
		menus.missions = Missions(m);
		menus.difficultySelect = DifficultySelect(m);
		MultiplayerScenes.Build(menus);
		MenuPopups.Build(menus);
		Wire(menus);
		// This is made after Wire(menus), under home, and is wired on its own.
		Wire(Scenes.Make("FeatureEventBanner", menus.home.transform, ui: true).AddComponent<FeatureEventBanner>());
		// The pages are saved switched off, but for home; the menu switches them on.
		foreach (NavigationPage page in m.GetComponentsInChildren<NavigationPage>().Where(p => p != menus.home)) page.gameObject.SetActive(false);
	}

	// --- Pages ---

	static HomeController Home(Transform parent)
	{
		HomeController home = Scenes.Make("home", parent, ui: true).AddComponent<HomeController>();
		GameObject map = Scenes.Make("mapContentTransform", home.transform, ui: true);
		map.AddComponent<ToggleGroup>();
		Scenes.Set(home, "mapContentTransform", map.GetComponent<RectTransform>());
		// One row an area of the stage-select map.
		foreach (int area in StagesDatabase.instance.stages.Select(s => s.mapAreaIx).Distinct().OrderBy(a => a))
		{
			// There is one row for each distinct mapAreaIx, in ascending order. For example,
			// stages in areas 2, 0, 2 and 1 give the rows Area0, Area1 and Area2.
			StageSelectListRow row = Scenes.Make("Area" + area, map.transform, ui: true).AddComponent<StageSelectListRow>();
			row.areaIx = area;
			Wire(row);
		}
		var stats = Scenes.Make("selectedStageDetail", home.transform, ui: true).AddComponent<SelectedStageStatsView>();
		Scenes.Set(stats, "difficultyToggles", Many<Toggle>("DifficultyToggle", stats.transform, 5));
		// Each of the five displays gets StarsOn and StarsOff children and a "ScoreText" label.
		Scenes.Set(stats, "difficultyDisps", Many<RectTransform>("DifficultyDisp", stats.transform, 5).Select(d => DifficultyDisp(d, "ScoreText")).ToArray());
		// Wire returns the component it was given, so the wired view can be assigned in the same
		// line.
		home.selectedStageDetail = Wire(stats);
		var tips = Scenes.Make("Tips", home.transform, ui: true).AddComponent<HomeTips>();
		// Each key serves both as the tip's localization key and as the name of its audio asset.
		tips.tips = new[] { "Tip1", "Tip2", "Tip3" }.Select(k => new HomeTip { localizationKey = k, audio = Scenes.Asset<AudioClip>(k) }).ToArray();
		Wire(tips);
		return Wire(home);
	}

	static GameStartController GameStart(Transform parent)
	{
		GameStartController page = Scenes.Make("gameStart", parent, ui: true).AddComponent<GameStartController>();
		// The prefab builder runs through the engine's registry, not here, and Wire fills the
		// item's own empty references.
		Scenes.Set(page, "boostPrefab", Prefab("menu/BoostItem", () => Wire(Scenes.Make("BoostItem", null, ui: true).AddComponent<BoostItemDisplay>())));
		CachedSelectedMissionView mission = Scenes.Make("SelectedMission", page.transform, ui: true).AddComponent<CachedSelectedMissionView>();
		// a property's progress bar or toggle, with its text
		Scenes.Set(mission, "progressBarPrefab", Prefab("menu/MissionProgressBar", () => { Slider bar = Scenes.Make("MissionProgressBar", null, ui: true).AddComponent<Slider>(); Scenes.Make("Text", bar.transform, ui: true).AddComponent<Text>(); return bar; }).gameObject);
		Scenes.Set(mission, "togglePrefab", Prefab("menu/MissionToggle", () => { Toggle toggle = Scenes.Make("MissionToggle", null, ui: true).AddComponent<Toggle>(); Scenes.Make("Text", toggle.transform, ui: true).AddComponent<Text>(); return toggle; }).gameObject);
		Wire(mission);
		return Wire(page);
	}

	static GarageController Garage(Transform parent)
	{
		GarageController garage = Scenes.Make("garage", parent, ui: true).AddComponent<GarageController>();
		string[] tanks = UnitSettingsDatabase.instance.tanks.Select(tank => tank.id).ToArray();
		// ButtonLabel returns the label, and GetComponentInParent climbs to the Button it sits
		// under. There is one button for each tank id, in database order.
		garage.targetButtons = tanks.Select(id => Scenes.ButtonLabel(id, garage.transform, null).GetComponentInParent<Button>()).ToArray();
		// From C# 5 on, the foreach variable is fresh on each pass, so every listener captures its
		// own button.
		foreach (Button target in garage.targetButtons) target.onClick.AddListener(() => garage.ChangeTarget(target));
		Scenes.ButtonLabel("TankLeft", garage.transform, garage.ChangeTargetLeft).text = "<";
		Scenes.ButtonLabel("TankRight", garage.transform, garage.ChangeTargetRight).text = ">";
		foreach (string skillButton in new[] { "attackSkillButton", "defenseSkillButton", "utilitySkillButton" })
		{
			Button button = Scenes.ButtonLabel(skillButton, garage.transform, null).GetComponentInParent<Button>();
			Scenes.Make("icon_skill", button.transform, ui: true).AddComponent<RawImage>();
			Scenes.Make("icon_insect", button.transform, ui: true).AddComponent<RawImage>();
			Scenes.Label("skill_detail", button.transform, "");
			Scenes.Label("skill_levels", button.transform, "");
			Scenes.Set(garage, skillButton, button);
		}
		var preview = Scenes.Make("previewController", garage.transform).AddComponent<GarageTankPreviewController>();
		Scenes.Set(preview, "previewCamsParent", Scenes.Make("previewCamsParent", preview.transform));
		// One camera is made for each tank, all under previewCamsParent, which the line before has
		// just set.
		foreach (string id in tanks) Scenes.Make("Camera_" + id, preview.previewCamsParent.transform).AddComponent<Camera>();
		// One preview prefab is registered for each tank, at menu/preview/ID.
		preview.previewTanks = tanks.Select(id => Prefab("menu/preview/" + id, () => Scenes.Make(id, null).transform).gameObject).ToArray();
		Wire(preview);
		Scenes.Set(garage, "previewController", preview);
		GameObject camera = Scenes.Make("GarageCamera", garage.transform);
		camera.AddComponent<Camera>();
		// Wire(preview) has already run, so a currentTankParent field left empty has been given
		// its child by the time the camera takes it as its target.
		camera.AddComponent<GarageCamera>().target = preview.currentTankParent;
		Wire(Scenes.Make("StatusView", garage.transform, ui: true).AddComponent<GarageStatusView>());
		Scenes.Make("ColorPicker", garage.transform, ui: true).AddComponent<ColorPicker>();
		Wire(Scenes.Make("TankList", garage.transform, ui: true).AddComponent<ScrollableList>());
		return Wire(garage);
	}

	static ChangeSkillController ChangeSkill(Transform parent)
	{
		ChangeSkillController page = Scenes.Make("changeSkill", parent, ui: true).AddComponent<ChangeSkillController>();
		Scenes.Set(page, "cellPrefab", Prefab("menu/SkillCell", () =>
		{
			GameObject cell = Scenes.Make("SkillCell", null, ui: true);
			Button button = cell.AddComponent<Button>();
			ChangeSkillCell skillCell = cell.AddComponent<ChangeSkillCell>();
			// The cell's own Button is set into "btn" before wiring, so Wire does not make a
			// second child button for it.
			Scenes.Set(skillCell, "btn", button);
			return Wire(skillCell);
		}).gameObject);
		return Wire(page);
	}

	static MissionsController Missions(Transform parent)
	{
		MissionsController page = Scenes.Make("missions", parent, ui: true).AddComponent<MissionsController>();
		Scenes.Set(page, "missionBtnPrefab", Prefab("menu/MissionBtn", () => Wire(Scenes.Make("MissionBtn", null, ui: true).AddComponent<MissionSelectListBtn>())).gameObject);
		Scenes.Set(page, "chainRowPrefab", Prefab("menu/ChainRow", () => Wire(Scenes.Make("ChainRow", null, ui: true).AddComponent<MissionChainSelectRow>())).gameObject);
		Scenes.Set(page, "groupBtnPrefab", Prefab("menu/GroupBtn", () =>
		{
			Toggle group = Scenes.Make("GroupBtn", null, ui: true).AddComponent<Toggle>();
			Scenes.Make("GroupImage", group.transform, ui: true).AddComponent<Image>();
			Scenes.Label("Number", group.transform, "");
			return group;
		}).gameObject);
		return Wire(page);
	}

	static DifficultySelectController DifficultySelect(Transform parent)
	{
		DifficultySelectController page = Scenes.Make("difficultySelect", parent, ui: true).AddComponent<DifficultySelectController>();
		// One toggle is made for each DifficultyLevel name except "Undefined", in enum order. Each
		// one gets star grids and a "Score" label.
		Scenes.Set(page, "difficultyToggleBtns", Enum.GetNames(typeof(DifficultyLevel)).Where(n => n != "Undefined")
			.Select(n => DifficultyDisp(Scenes.Make(n, page.transform, ui: true).AddComponent<Toggle>(), "Score")).ToArray());
		return Wire(page);
	}

	static GameObject EventMissionPage(Transform parent, int ix)
	{
		EventMissionPage page = Scenes.Make("Page" + ix, parent, ui: true).AddComponent<EventMissionPage>();
		// Buttons are numbered across pages as ix * 2 + i, so page 1 holds Mission2 and Mission3.
		page.orderedMissionButtons = Enumerable.Range(0, 2).Select(i =>
		{
			Button button = Scenes.ButtonLabel("Mission" + (ix * 2 + i), page.transform, null).GetComponentInParent<Button>();
			// Each button gets three empty children, one for each mission state.
			foreach (string state in new[] { "Complete", "Incomplete", "Current" }) Scenes.Make(state, button.transform, ui: true);
			return button.transform;
		}).ToArray();
		return Wire(page).gameObject;
	}

	/// A difficulty's button or display, with its grids of stars on and off and its score.
	static GameObject DifficultyDisp(Component d, string scoreName)
	{
		Scenes.Make("StarsOn", d.transform, ui: true);
		Scenes.Make("StarsOff", d.transform, ui: true);
		Scenes.Label(scoreName, d.transform, "");
		return d.gameObject;
	}

	// --- Builder helpers ---

	static T[] Many<T>(string name, Transform parent, int count) where T : Component
	{
		// Objects are named with a suffix from 0 to count - 1, for example Toggle0 to Toggle4 for
		// the name "Toggle" and a count of 5.
		return Enumerable.Range(0, count).Select(i => Scenes.Make(name + i, parent, ui: true).AddComponent<T>()).ToArray();
	}

	/// A prefab the scene refers to: an asset object, built once, that the code instantiates.
	static T Prefab<T>(string path, Func<T> build) where T : Component
	{
		// The builder is registered under the path first. The object is then fetched by that same
		// path through Resources.Load, and its component of type T is returned.
		Engine.RegisterPrefab(path, () => build().gameObject);
		return (T)Resources.Load<GameObject>(path).GetComponent(typeof(T));
	}

	/// Fills each empty serialized reference of the component as the scene file would: a child named after the field with the
	/// object or component it names (a button with its label, a page or view of the game wired the same way in turn), or a prefab
	/// for a field named …Prefab or …Sample. Arrays and values are left to the builders.
	static readonly System.Collections.Generic.List<Type> wiring = new System.Collections.Generic.List<Type>();

	/// <summary>
	/// The type is pushed onto the wiring stack for the time WireFields runs. The finally block
	/// pops it even if wiring throws, so the stack stays balanced.
	/// </summary>
	public static T Wire<T>(T c) where T : Component
	{
		// Only types from the game's assembly have their fields walked and are wired in turn.
		// Unity's own components are only created.
		Assembly game = typeof(MenusManager).Assembly;
		wiring.Add(c.GetType());
		try { WireFields(c, game); }
		finally { wiring.RemoveAt(wiring.Count - 1); }
		return c;
	}

	static void WireFields(Component c, Assembly game)
	{
		// The walk goes up the base types while they belong to the game, so inherited fields get
		// wired too. It stops at the first engine type, such as MonoBehaviour.
		for (Type type = c.GetType(); type != null && type.Assembly == game; type = type.BaseType)
		{
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only public or [SerializeField] fields count. A field that already holds a Unity
				// object is kept. Because the comparison uses Unity's overloaded operator, a
				// destroyed object counts as empty. Value fields fall through all the type checks
				// below and stay untouched.
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.GetValue(c) as UnityEngine.Object != null) continue;
				Type ft = f.FieldType;
				// A name ending in Prefab or Sample gets a registered prefab at
				// "objectName/fieldName" instead of a child.
				bool isPrefab = f.Name.EndsWith("Prefab") || f.Name.EndsWith("Sample");
				if (ft == typeof(GameObject))
					f.SetValue(c, isPrefab ? Prefab(c.name + "/" + f.Name, () => Scenes.Make(f.Name, null, ui: true).AddComponent<Image>()).gameObject : Scenes.Make(f.Name, c.transform, ui: true));
				else if (ft == typeof(Transform) || ft == typeof(RectTransform))
					f.SetValue(c, Scenes.Make(f.Name, c.transform, ui: true).transform);
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(UISound) && !wiring.Contains(ft))
				{
					if (isPrefab) { f.SetValue(c, Prefab(c.name + "/" + f.Name, () => Make(f.Name, null, ft, game)).gameObject.GetComponent(ft)); continue; }
					f.SetValue(c, Make(f.Name, c.transform, ft, game));
				}
			}
		}
	}

	static Component Make(string name, Transform parent, Type type, Assembly game)
	{
		GameObject go = Scenes.Make(name, parent, ui: true);
		// A Button gets a "Text" label child before the component is added, the same as
		// ButtonLabel's buttons.
		if (type == typeof(Button)) Scenes.Label("Text", go.transform, "");
		Component component = go.AddComponent(type);
		// Game types are wired in turn, so a nested page or view gets its own references filled.
		return type.Assembly == game ? Wire(component) : component;
	}
}
