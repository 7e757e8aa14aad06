using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The mission the player chooses in the menu, played in a stage: its properties count what their type and filters say,
// the results show it and the backend saves its progress in the player's mission results.
public class MissionTests : GameTest
{
	/// A returning player, done with the tutorial, in the menu.
	public MissionTests()
	{
		EnterMenuAsReturningPlayer();
	}

	/// <summary>
	/// Time.timeScale is static and outlives the test, so it is set back to 1 before the base
	/// teardown.
	/// </summary>
	public override void Dispose()
	{
		Time.timeScale = 1f;
		base.Dispose();
	}

	/// <summary>
	/// Output is discarded; only acceptance of each command is checked.
	/// </summary>
	static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(Player.Command(command, new StringWriter()));
		Engine.Run(5);
	}

	/// <summary>
	/// Only insects that are on and still have hp, skipping null entries.
	/// </summary>
	static System.Collections.Generic.List<AgentInsect> Insects() => Agent.GetAllAgents(AgentType.Insect).Where(a => a != null && a.on && a.hp > 0f).Cast<AgentInsect>().ToList();
	/// <summary>
	/// GetComponentsInChildren leaves out inactive objects, so only shown elements match.
	/// </summary>
	static bool Shown(string name) => GameUI.instance.transform.GetComponentsInChildren<Transform>().Any(t => t.name == name);
	static GameUIWindow_StageClear Results => GameUI.instance.stageClearWindowManager;

	/// The first area's stage from the game start page; runs until the tank is there, out of the insects' sight.
	void PlayStage()
	{
		// Home first, so the area toggle path exists whatever page the test is on.
		Do("click constantBtnHome", "click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGameStart", "click startStageBtn");
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "Stage01" && Stage.instance != null && Tank != null), string.Join("\n", Engine.errors));
		Tank.transform.position = new Vector3(40f, 0f, -40f);
		// Two frames for the moved tank to settle.
		Engine.Run(2);
	}

	/// Kills (or captures) an insect of the stage's spawners, waiting for one to be there.
	static void Kill(bool capture = false)
	{
		// Waits up to 2000 for a spawner to produce an insect.
		Assert.True(Engine.RunUntil(() => Insects().Any(), 2000), string.Join("\n", Engine.errors));
		AgentInsect insect = Insects().First();
		if (capture)
			insect.HitWithDrugDart(Tank.GUID);
		else
			Tank.SendDamage(insect, "default_missiles0", insect.hp);
		Engine.Run(1);
	}

	static void EndStageAndWaitForResults()
	{
		Stage.instance.StageEnded(StageResult.win);
		// The results count as ready only once the finish button shows and no server popup
		// remains.
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null), string.Join("\n", Engine.errors));
	}

	[Fact]
	public void TheChosenMissionsPropertiesCountInTheStageAndTheResultsAndSavedMissionResultsShowIt()
	{
		Do("click selectMissionBtn");
		MissionChainSelectRow row = UnityEngine.Object.FindObjectsOfType<MissionChainSelectRow>().First(r => r.activeMission.id == "m_beginner_1");
		Player.Toggle(row.toggle.gameObject, true);
		Do("click BackButton");
		PlayStage();

		Mission mission = Stage.instance.mission;
		Assert.Equal("m_beginner_1", mission.id); // defeat 10 insects
		Assert.Equal(0, mission.properties[0].GetCurrentValue());
		Kill();
		Kill();
		EntityStructureNest nest = Player.Find("Nest").GetComponent<EntityStructureNest>();
		Tank.SendDamage(nest, "default_missiles0", nest.hp); // not an insect
		Engine.Run(1);
		Assert.Equal(2, mission.properties[0].GetCurrentValue());

		EndStageAndWaitForResults();
		Assert.Equal("m_beginner_1", Stage.instance.FinalPlayerRecord.mission);
		Assert.Equal(MissionsDatabase.instance.GetMission("m_beginner_1").LocalizedName, Results.statMissionName.text);
		Assert.Equal(Language.Get("StageClearIncomplete", LocalizationSheet.InGameGUI), Results.statMissionStatus.text);
		// Progress is saved per property: the first property's value, 2.
		Assert.Equal(new[] { 2 }, PlayerData.Instance.GetMissionPropertyProgress("m_beginner_1"));
		Assert.False(PlayerData.Instance.HaveCompletedMission("m_beginner_1"));

		// the menu shows the saved progress, and the next stage goes on from it
		Do("click GameUI/SafeArea/stageClearWindowManager/mainWindowParent/finishedBtn");
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "menu" && MenusManager.instance != null));
		Engine.Run(10);
		Do("click constantBtnGameStart");
		// The menu shows the saved count against the target.
		Assert.Contains("Defeat 10 insects (2/10)", UnityEngine.Object.FindObjectOfType<CachedSelectedMissionView>().GetComponentsInChildren<Text>().Select(t => t.text));
		PlayStage();
		Assert.Equal(2, Stage.instance.mission.properties[0].GetCurrentValue());
		Player.Find("FieldSpawn").GetComponent<EntitySpawnAutoInsect>().maxTotalSpawns = 20; // enough insects to finish it
		// 2 + 8 = 10, the target.
		for (int i = 0; i < 8; i++)
			Kill();
		Assert.Equal(10, Stage.instance.mission.properties[0].GetCurrentValue());
		Assert.True(Engine.RunUntil(() => Shown("interstitial") && Player.Find("GameUI/SafeArea/hud/interstitial/interstitialText").GetComponent<Text>().text == "Mission clear!", 200));
		EndStageAndWaitForResults();
		Assert.Equal(Language.Get("StageClearComplete", LocalizationSheet.InGameGUI), Results.statMissionStatus.text);
		Assert.True(PlayerData.Instance.HaveCompletedMission("m_beginner_1"));
		Assert.Equal(new[] { 10 }, PlayerData.Instance.GetMissionPropertyProgress("m_beginner_1"));
	}

	[Fact]
	public void AMissionCompletedInTheStageIsClearInTheResultsAndTheSavedMissionResults()
	{
		GameManager.instance.SetActiveMissionConfigData(MissionsDatabase.instance.GetMission("m_beginner_3")); // capture 3 in one stage, not saved
		PlayStage();
		MissionProperty captures = Stage.instance.mission.properties[0];
		Kill();
		Assert.Equal(0, captures.GetCurrentValue()); // a kill is not a capture
		Kill(capture: true);
		Kill(capture: true);
		Kill(capture: true);
		Assert.Equal(3, captures.GetCurrentValue());

		EndStageAndWaitForResults();
		Assert.True(Stage.instance.FinalPlayerRecord.missionCompleted);
		Assert.Equal(Language.Get("StageClearComplete", LocalizationSheet.InGameGUI), Results.statMissionStatus.text);
		Assert.True(PlayerData.Instance.HaveCompletedMission("m_beginner_3"));
		Assert.Equal(new[] { 0 }, PlayerData.Instance.GetMissionPropertyProgress("m_beginner_3")); // its status is not saved
	}

	/// <summary>
	/// An InsectsKilled property with one null filter value per filter method.
	/// </summary>
	static MissionPropertySetupData Setup(MissionValueComparisonOperator op, int target, bool checkActiveEveryUpdate, params EntityEventFilterType[] filters)
	{
		return new MissionPropertySetupData { propertyType = MissionPropertyType.InsectsKilled, targetValue = target, valueCompareOp = op,
			checkActiveEveryUpdate = checkActiveEveryUpdate, filterMethods = filters, filterValues = new string[filters.Length] };
	}

	[Fact]
	public void AnEventThatFailsAPropertysFiltersDoesNotCount()
	{
		PlayStage();
		// An AND group with nothing in it lets every event through.
		MissionProperty passing = new MissionProperty(Setup(MissionValueComparisonOperator.GreaterOrEqual, 1, true, EntityEventFilterType.AND_GROUP_START, EntityEventFilterType.GROUP_END), 0);
		MissionProperty failing = new MissionProperty(Setup(MissionValueComparisonOperator.GreaterOrEqual, 1, true, EntityEventFilterType.OR_GROUP_START, EntityEventFilterType.GROUP_END), 0);
		Kill();
		Assert.Equal(1, passing.GetCurrentValue());
		Assert.Equal(0, failing.GetCurrentValue()); // an OR group with nothing in it passes nothing
		Assert.True(passing.IsActive());
		Assert.False(failing.IsActive());
	}

	[Fact]
	public void ThePropertysComparisonOperatorAndWhenItIsCheckedDecideWhetherItIsActive()
	{
		PlayStage();
		// Without the per-update check, activity is judged from the current value. With it, a
		// value that met the condition during the stage keeps the property active.
		MissionProperty atLeast = new MissionProperty(Setup(MissionValueComparisonOperator.GreaterOrEqual, 2, false), 0);
		MissionProperty exactlyEveryUpdate = new MissionProperty(Setup(MissionValueComparisonOperator.Equal, 1, true), 0);
		MissionProperty exactlyAtTheEnd = new MissionProperty(Setup(MissionValueComparisonOperator.Equal, 1, false), 0);
		MissionProperty atMost = new MissionProperty(Setup(MissionValueComparisonOperator.LessOrEqual, 1, false), 0);
		Kill();
		Assert.False(atLeast.IsActive());
		Assert.True(exactlyAtTheEnd.IsActive());
		Assert.True(atMost.IsActive());
		Kill();
		Assert.True(atLeast.IsActive());
		Assert.False(atMost.IsActive());
		Assert.False(exactlyAtTheEnd.IsActive()); // judged by its value: 2 is not 1
		Assert.True(exactlyEveryUpdate.IsActive()); // it was 1 during the stage
		Assert.True(Engine.RunUntil(() => Insects().Any(), 2000));
		AgentInsect insect = Insects().First();
		// The stage ends first, then the death event is sent by hand.
		Stage.instance.StageEnded(StageResult.win);
		EntityEvents.BroadcastEntityEvent(insect, new EntityEventArgs(insect, EFEvent.OnEntityWillDestroy)); // as its death tells it
		Assert.Equal(2, atLeast.GetCurrentValue()); // nothing counts once the stage has ended
	}
}
