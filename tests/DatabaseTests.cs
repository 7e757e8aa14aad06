/*
 * Loads the static game databases from their shipped JSON and from a cache, checking lookups, ids
 * that are absent, fallbacks, and how cached documents take over from shipped ones. The
 * constructor gives each test its own new temporary folder and resets the engine onto it. Dispose
 * deletes that folder with its contents.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The static game data: the databases' Resources fallback (src/Assets/Resources/DB) and their PlayerPrefs cache.
public class DatabaseTests : IDisposable
{
	/// <summary>
	/// A dashless GUID in the folder name makes each test instance's folder unique.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "untanked-tests-" + Guid.NewGuid().ToString("N"));

	public DatabaseTests()
	{
		Directory.CreateDirectory(dir);
		// Resetting the engine onto the new folder gives this test a fresh place for its stored
		// data.
		Engine.Reset(dir);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	[Fact]
	public void ShippedDataLoadsThroughTheDatabasesFallback()
	{
		Assert.True(UnitSettingsDatabase.instance.InitializeFromJson());
		Assert.True(StagesDatabase.instance.InitializeFromJson());
		Assert.True(LevelsDatabase.instance.InitializeFromJson());
		Assert.True(MissionsDatabase.instance.InitializeFromJson());

		TankBasicData tank = UnitSettingsDatabase.instance.GetTank(Constants.defaultTankID);
		Assert.Equal("Tank_Type10", tank.prefabName);
		Assert.Equal("Type 10", tank.GetLocalizedName());

		// skills are keyed group + 0-based level; GetSkill(group, level) takes the human-readable level
		SkillData skill = UnitSettingsDatabase.instance.GetSkill("rapidfire", 2);
		// Assert.Same requires both lookups to return the identical SkillData instance, not merely
		// equal data.
		Assert.Same(UnitSettingsDatabase.instance.GetSkill("rapidfire1"), skill);
		Assert.Equal(18f, skill.cooldown);
		Assert.Equal(SkillCategoryType.offensive, skill.group.skillCategory);
		Assert.NotNull(UnitSettingsDatabase.instance.GetSkill(Constants.defaultMissileSkillID));

		EnemyData beetle = UnitSettingsDatabase.instance.GetEnemy("0003");
		Assert.Equal(2000f, beetle.GetPlayerKillPointValue(InsectSizes.Large)); // rarity 2 = Rare
		Assert.Equal("shell", UnitSettingsDatabase.instance.GetSkillGroupByInsectID("0003").id);

		StageData stage = StagesDatabase.instance.GetStandardStageForAreaIx(1);
		Assert.Equal("stage_area1", stage.id);
		Assert.Equal("Stage01", stage.GetBaseLevelData().levelFilename);
		Assert.Equal(DifficultyLevel.Hell, StagesDatabase.instance.GetStage("stage_area1_hell").forDifficulty);
		Assert.Equal(2, StagesDatabase.instance.GetStagesByAreaIx(2).Length);

		Assert.Equal("Stage02", LevelsDatabase.instance.GetLevel("level_area2").levelFilename);

		MissionConfigData mission = MissionsDatabase.instance.GetMission("m_beginner_2");
		Assert.Equal("beginner", mission.groupRef.id);
		Assert.Equal("Pest Control", mission.LocalizedName);
		Assert.Equal("CONTINUE", mission.rewards[0].shortCode);

		// ids that are not there
		Assert.Null(UnitSettingsDatabase.instance.GetTank("Tank_Type99"));
		Assert.Null(UnitSettingsDatabase.instance.GetSkill("rapidfire", 9));
		Assert.Null(UnitSettingsDatabase.instance.GetEnemy("dragonfly"));
		Assert.Null(StagesDatabase.instance.GetStage("stage_area9"));
		Assert.Null(MissionsDatabase.instance.GetMission("m_nope"));
		Assert.Null(LevelsDatabase.instance.GetLevel("level_area9"));
		// Configuring an id with no tank behind it must fall back to the default tank's config
		// string.
		TankCustomData custom = new TankCustomData();
		custom.Configure("Tank_Type99");
		Assert.Equal("Tank_Type10", custom.GetConfigString());
	}

	[Fact]
	public void CachedDocumentsReplaceTheShippedOnes()
	{
		// These GS documents are loaded, then replaced by the shipped JSON, so stage_cached is not
		// found until InitializeFromCache reads them back.
		StagesDatabase.instance.InitializeFromGSJsons(new[] { "{\"id\":\"stage_cached\",\"baseLevelID\":\"level_area1\",\"mapAreaIx\":3,\"forDifficulty\":5}" });
		StagesDatabase.instance.InitializeFromJson();
		Assert.Null(StagesDatabase.instance.GetStage("stage_cached"));

		// The cache replaces the shipped set entirely, which is why stage_area1 is absent
		// afterwards.
		Assert.True(StagesDatabase.instance.InitializeFromCache());
		Assert.Equal(3, StagesDatabase.instance.GetStage("stage_cached").mapAreaIx);
		Assert.Null(StagesDatabase.instance.GetStage("stage_area1"));
	}

	[Fact]
	public void AUnitSettingsCacheMissingABlockIsNotUsed()
	{
		UnitSettingsDatabase.instance.InitializeFromGSJsons_Tanks(new[] { "{\"id\":\"Tank_Cached\"}" });
		// A cache holding only tanks lacks the other blocks, so InitializeFromCache must return
		// false instead of using it.
		Assert.False(UnitSettingsDatabase.instance.InitializeFromCache());
	}

	[Fact]
	public void ASkillLevelIsReadPastALevelMissingFromTheData()
	{
		// The group has three levels, but only levels 0 and 2 are present. 15 EXP must still
		// resolve to level 3.
		UnitSettingsDatabase.instance.InitializeFromJson("{\"skillgroups\":[{\"id\":\"gap\",\"levelsCount\":3}],\"skills\":[{\"id\":\"gap0\",\"costForNextLevel\":10},{\"id\":\"gap2\",\"costForNextLevel\":10}]}");
		Assert.Equal(3, UnitSettingsDatabase.instance.GetSkillGroup("gap").GetSkillLevelFromEXP(15));
	}

	[Fact]
	public void MissionsKeepTheirGroupAfterAReload()
	{
		// Loading twice must still resolve m_event_2's group to event_spring.
		MissionsDatabase.instance.InitializeFromJson();
		MissionsDatabase.instance.InitializeFromJson();
		Assert.Equal("event_spring", MissionsDatabase.instance.GetMission("m_event_2").groupRef.id);
	}
}
