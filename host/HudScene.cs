// The stage scene's canvas, as the editor's scene file would hold it: GameUI with its windows (the HUD, pause, respawn,
// stage clear, timeout), each wired by MenuScene.Wire to children named after its fields, the buttons wired to the windows'
// tap methods as the editor's OnClick would be, the HUD's side views and the world health bar over the nest.
using UnityEngine;
using UnityEngine.UI;

public static class HudScene
{
	public static void Build(Stage stage)
	{
		GameObject canvas = Scenes.Make("GameUI", null, ui: true);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<CanvasSafeAreaHelper>();
		Transform t = Scenes.Make("SafeArea", canvas.transform, ui: true).transform;
		GameUI ui = canvas.AddComponent<GameUI>();
		stage.gameCameraController = stage.gameCamera.transform;

		// The HUD: its joystick, health, skill buttons and cooldowns, darts toggle and messages, and the floating damage
		// numbers' prefab; its menu and minimap buttons, and the coins, combo, darts and inventory views.
		GameUIWindow_HUD hud = Scenes.Make("hud", t, ui: true).AddComponent<GameUIWindow_HUD>();
		Scenes.Set(hud, "displayDamage", DamageNumber());
		GameObject interstitial = Scenes.Make("interstitial", hud.transform, ui: true);
		Scenes.Set(hud, "interstitial", interstitial);
		Scenes.Set(hud, "interstitialText", Scenes.Label("interstitialText", interstitial.transform, ""));
		Scenes.Set(hud, "insectIcon", Scenes.Make("insectIcon", interstitial.transform, ui: true).AddComponent<RawImage>());
		Scenes.Set(hud, "skillIcon", Scenes.Make("skillIcon", interstitial.transform, ui: true).AddComponent<RawImage>());
		interstitial.SetActive(false);
		MenuScene.Wire(hud);
		Scenes.ButtonLabel("menusBtn", hud.transform, hud.OnMenusBtnTap).text = "Menu";
		Scenes.ButtonLabel("minimapBtn", hud.transform, hud.ZoomUnZoomMiniMap).text = "Map";
		MenuScene.Wire(Scenes.Make("Coins", hud.transform, ui: true).AddComponent<CoinsView>());
		ComboView combo = MenuScene.Wire(Scenes.Make("Combo", hud.transform, ui: true).AddComponent<ComboView>());
		foreach (Transform label in combo.transform) label.gameObject.SetActive(false); // shown from a combo of 5
		MenuScene.Wire(Scenes.Make("Darts", hud.transform, ui: true).AddComponent<DartAmountView>());
		MenuScene.Wire(Scenes.Make("Item", hud.transform, ui: true).AddComponent<InventoryItemView>());
		ui.hud = hud;

		GameUIWindow_PauseMenu pause = MenuScene.Wire(Scenes.Make("pauseWindow", t, ui: true).AddComponent<GameUIWindow_PauseMenu>());
		Scenes.ButtonLabel("continueBtn", pause.transform, pause.ContinueBtnTap).text = "Continue";
		Scenes.ButtonLabel("menuBtn", pause.transform, pause.MenuBtnTap).text = "Quit";
		ui.pauseWindow = pause;

		GameUIWindow_RespawnDialog respawn = MenuScene.Wire(Scenes.Make("respawnDialogWindowManager", t, ui: true).AddComponent<GameUIWindow_RespawnDialog>());
		Scenes.ButtonLabel("respawnBtn", respawn.transform, respawn.RespawnBtnTap).text = "Continue";
		Scenes.ButtonLabel("finishedBtn", respawn.transform, respawn.FinishedBtnTap).text = "Give up";
		ui.respawnDialogWindowManager = respawn;

		GameUIWindow_StageTimeout timeout = MenuScene.Wire(Scenes.Make("stageTimeoutWindow", t, ui: true).AddComponent<GameUIWindow_StageTimeout>());
		Scenes.ButtonLabel("repeatBtn", timeout.transform, timeout.RepeatBtnTap).text = "Repeat";
		Scenes.ButtonLabel("finishedBtn", timeout.transform, timeout.FinishedBtnTap).text = "Leave";
		ui.stageTimeoutWindow = timeout;

		ui.stageClearWindowManager = StageClear(t);

		// the windows but the HUD are saved switched off; GameUI shows them
		foreach (GameUIWindow window in new GameUIWindow[] { pause, respawn, timeout }) window.gameObject.SetActive(false);

		// the world health bar over the nest
		EntityStructureNest nest = Object.FindObjectOfType<EntityStructureNest>();
		if (nest != null)
		{
			AgentHealthView health = Scenes.Make("HealthBar", nest.transform, ui: true).AddComponent<AgentHealthView>();
			health.agent = nest;
			MenuScene.Wire(health);
		}
		// the stage's timer is its time limit
		stage.timeLimitTimer = Object.FindObjectOfType<EntityTriggerTimer>();
	}

	/// The results screen: its texts, the rows of its bonus lines (each with its text), the star animation and the right
	/// rows, each holding a level view.
	static GameUIWindow_StageClear StageClear(Transform parent)
	{
		GameUIWindow_StageClear clear = Scenes.Make("stageClearWindowManager", parent, ui: true).AddComponent<GameUIWindow_StageClear>();
		foreach (string detail in new[] { "scoreDetailFromBoosts", "scoreDetailFromLv", "expDetailFromBoosts", "coinsDetailFromBoosts" })
			Scenes.Set(clear, detail, Scenes.Label("Text", Scenes.Make(detail, clear.transform, ui: true).transform, "").transform.parent.gameObject);
		foreach (string row in new[] { "rightPlayerRow", "rightSkill1Row", "rightSkill2Row", "rightSkill3Row" })
		{
			GameObject go = Scenes.Make(row, clear.transform, ui: true);
			MenuScene.Wire(Scenes.Make("LevelView", go.transform, ui: true).AddComponent<ClearScreenLevelView>());
			Scenes.Set(clear, row, go);
		}
		clear.anim0star = "0star";
		clear.anim1star = "1star";
		clear.anim2star = "2star";
		clear.anim3star = "3star";
		MenuScene.Wire(clear);
		Transform insectRow = clear.insectCapturedRowPrefab.transform;
		Scenes.Label("Text", insectRow, "");
		Scenes.ButtonLabel("finishedBtn", clear.mainWindowParent.transform, clear.FinishedBtnTap).text = "OK";
		return clear;
	}

	/// The floating damage number's prefab.
	static GameObject DamageNumber()
	{
		Engine.RegisterPrefab("hud/displayDamage", () =>
		{
			DamageView view = Scenes.Make("displayDamage", null, ui: true).AddComponent<DamageView>();
			view.damageAmount = Scenes.Label("Text", view.transform, "");
			return view.gameObject;
		});
		return Resources.Load<GameObject>("hud/displayDamage");
	}
}
