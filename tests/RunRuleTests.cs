/*
 * Checks single rules in process against the game's own classes, with no scripted host run: the
 * local best-score list, a scroll time stage's speed ramp, a force-launched enemy's fall, section
 * aesthetics placed on instantiation, and random section picks within a stage. Tests that need
 * engine objects build them directly with GameObject and EngineHost helpers. The SaveData
 * collection keeps them from running in parallel with other tests in that collection.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules the run jobs rest on: local best scores, scroll speed stages, a launched enemy's fall, a section's aesthetics and section stage picks.
/// (The retry and continue conditions need the scene: RunJobTests drive them through the host.)</summary>
[Collection("SaveData")]
public class RunRuleTests
{
    [Fact]
    public void LocalBestScoresKeepTheFiveHighest_HighestFirst()
    {
        var save = new SaveData();
        foreach (int score in new[] { 50, 90, 70, 60, 80, 75, 10 })
        {
            save.AddNewLocalScore(score);
        }
        // Seven scores in, five kept in descending order; 50 and 10 fall out.
        Assert.Equal(new List<int> { 90, 80, 75, 70, 60 }, save.localBestScores);
    }

    [Fact]
    public void ScrollStageRampsFromTheSpeedItStartsAtToItsFinalSpeed_ThenCompletes()
    {
        // An existing scroll manager is reused, otherwise one is made, and its current speed of 1
        // is set as the stage's starting speed.
        ScrollManager scroll = Object.FindObjectOfType<ScrollManager>() ?? new GameObject("Scroll").AddComponent<ScrollManager>();
        scroll._currentSpeed = 1f;
        var stage = new ScrollManager.TimeStage { stageLength = 10f, stageFinalSpeed = 3f };

        Assert.False(stage.IsComplete());
        stage.AddTime(5f);
        // Halfway through a 10-second ramp from 1 to 3 gives 2, so the ramp is linear.
        Assert.Equal(2f, stage.CurrentSpeed(), 4);
        Assert.False(stage.IsComplete());
        // Eleven seconds passes the stage length; the speed then holds at the final 3 rather than
        // overshooting.
        stage.AddTime(6f);
        Assert.True(stage.IsComplete());
        Assert.Equal(3f, stage.CurrentSpeed(), 4);
    }

    [Fact]
    public void AForceLaunchedEnemyFallsAtItsGravityScale()
    {
        var enemy = new GameObject("Enemy");
        // With zero take-off velocity, gravity is the only source of vertical velocity.
        new ShootType_Force { TakeOffVelocity = 0f, gravityScale = 0.5f }.FireEnemy(enemy, Direction.Left, false);
        Time.timeScale = 1f;
        EngineHost.Frame(0.1f);
        // From rest, 0.1 seconds at gravity scale 0.5 gives a vertical velocity of 0.5 × gravity.y
        // × 0.1.
        Assert.Equal(0.5f * Physics2D.gravity.y * 0.1f, enemy.GetComponent<Rigidbody2D>().velocity.y, 3);
        Object.Destroy(enemy);
    }

    [Fact]
    public void AWakingSectionPlacesItsAestheticsInItsAestheticHolder()
    {
        // The settings resource is added only if absent, since another test may already have added
        // it.
        if (ObjectPrefabHolder.Settings == null)
        {
            EngineHost.AddResource("ObjectPrefabSettings", ScriptableObject.CreateInstance<ObjectPrefabHolder>());
        }
        ObjectPrefabHolder.Settings.Aesthetic_02 = EngineHost.NewPrefab("Seaweed");
        GameObject prefab = EngineHost.NewPrefab("Section"), border = new GameObject("Border");
        border.transform.SetParent(prefab.transform, false);
        border.AddComponent<MeshRenderer>();
        var section = prefab.AddComponent<OldSectionController>();
        section.MyBorder = border.AddComponent<Border>();
        section.MyBorder.baseMaterial = new Material(Shader.Find("Sprites/Default")) { mainTexture = new Texture2D(64, 64) };
        section.aestheticHolder.AestheticObjects.Add(new AestheticSetter { type = AestheticType.Seaweed_02, localPos = new Vector2(0.5f, 1f) });

        // Instantiating wakes the section, which places its aesthetics; local (0.5, 1) plus the
        // section's (0, 10) gives (0.5, 11, 0).
        GameObject placed = Object.Instantiate(prefab, new Vector3(0f, 10f, 0f), Quaternion.identity);
        Transform seaweed = placed.transform.Find("Aesthetic").GetChild(0);
        Assert.StartsWith("Seaweed", seaweed.name);
        Assert.Equal(new Vector3(0.5f, 11f, 0f), seaweed.position);
        // The shared settings are cleared so later tests don't see this prefab.
        ObjectPrefabHolder.Settings.Aesthetic_02 = null;
        Object.Destroy(placed);
    }

    [Fact]
    public void StagePicksNeverRepeatARegularSection_GiveSpecialsOnlyAfterTheirMinimum_AndCompleteAfterTheirCount()
    {
        GameObject a = EngineHost.NewPrefab("A"), b = EngineHost.NewPrefab("B"), special = EngineHost.NewPrefab("S");
        var stage = new SectionsStage
        {
            Sections = new[] { a, b }, SpecialSections = new[] { special }, chanceOfSpecial = 1f,
            minSpawnsBeforespecials = 2, minSpawnsBetweenSpecials = 3, NumberOfSectionsForStage = 5
        };

        // With chanceOfSpecial 1 and two spawns required before specials, the first two picks are
        // regular and not the same section.
        GameObject first = stage.GrabRandomSection(true, true), second = stage.GrabRandomSection(true, true);
        Assert.NotSame(first, second);
        Assert.NotSame(special, second);
        // The third pick is the special; the next is regular again because three spawns must pass
        // between specials.
        Assert.Same(special, stage.GrabRandomSection(true, true));
        Assert.NotSame(special, stage.GrabRandomSection(true, true));
        Assert.False(stage.SectionComplete);
        Assert.NotSame(special, stage.GrabRandomSection(false, false));
        Assert.False(stage.SectionComplete);
        stage.GrabRandomSection(true, true);
        // With NumberOfSectionsForStage 5, SectionComplete turns true only after this sixth pick.
        Assert.True(stage.SectionComplete);
    }
}
