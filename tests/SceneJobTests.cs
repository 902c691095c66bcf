/*
 * Loads the game scene in process on a fresh save in a temporary data folder, presses Play and
 * runs frames until a run is live. It then places hazards, a star or a blowhole section into the
 * run and steps frames to watch the game's own code react. InRun owns that setup and cleanup.
 * FramesUntil is the frame loop every in-process test uses, optionally tapping alternate sides.
 * PutOn finds prefabs among the level's section stages or scene objects and aligns their killing
 * part with the player. The share test instead drives a scripted HostRun and checks its log and
 * files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The scene jobs no fixed host input reaches on its own (special clam, blowhole) are driven in
/// process: the scene is loaded and run frame by frame as the host does, the job's entry is put where the
/// level would put it, and the game's own code does the rest. The share is reached through the host.</summary>
[Collection("SaveData")]
public class SceneJobTests
{
    /// <summary>
    /// Runs at 60 frames per second: 1.5 seconds rounds to 90 frames, and it never stops early.
    /// </summary>
    static void Frames(float seconds, bool tapping = false)
    {
        FramesUntil(() => false, tapping, Mathf.RoundToInt(seconds * 60f));
    }

    /// <summary>Runs frames (tapping left and right in turn if tapping) until done() or max frames; returns the frames run.</summary>
    static int FramesUntil(Func<bool> done, bool tapping, int max = 600, Action eachFrame = null)
    {
        // Declared outside the loop so the count can be returned; done is checked before each
        // frame, so a condition already true returns 0.
        int i = 0;
        for (; i < max && !done(); i++)
        {
            eachFrame?.Invoke();
            // Taps every 13 frames: frames 0, 26, 52 tap the left quarter of the screen, frames
            // 13, 39 the right quarter.
            if (tapping && i % 13 == 0)
            {
                EngineHost.Tap(new Vector2(Screen.width * (i % 26 == 0 ? 0.25f : 0.75f), Screen.height * 0.5f));
            }
            // eachFrame runs before the tap and the frame step, so it can move objects just ahead
            // of the update.
            EngineHost.Frame(1f / 60f);
        }
        return i;
    }

    /// <summary>Loads the scene on a fresh save, plays and starts a run, then runs the test; statics are put back and the data folder removed after.</summary>
    static void InRun(Action test, Action beforePlay = null)
    {
        string dataPath = EngineHost.DataPath;
        // A new temporary folder for each run means no save from an earlier test is found.
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "scene-jobs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(EngineHost.DataPath);
        try
        {
            Saves.With(null, () =>
            {
                // The time scale is reset in case an earlier test left it changed.
                Time.timeScale = 1f;
                GameScene.Register();
                SceneManager.LoadScene(GameScene.Name);
                // One second lets the scene start; beforePlay then gets to change state before
                // Play is pressed.
                Frames(1f);
                beforePlay?.Invoke();
                GameObject.Find("Play").GetComponent<Button>().onClick.Invoke();
                Frames(5f);
                // After five seconds of waiting, 0.7 seconds of tapping releases the held player
                // into play.
                Frames(0.7f, true);
                Assert.False(PlayerController.Instance.IsDead);
                test();
            });
        }
        finally
        {
            // The finally block deletes the folder and restores the path even when the test
            // throws.
            Directory.Delete(EngineHost.DataPath, true);
            EngineHost.DataPath = dataPath;
        }
    }

    /// <summary>Gives the live player its own clip for each sounded death, so the clip tells the cause.</summary>
    static PlayerController WithOwnDeathClips(PlayerController player)
    {
        foreach (string cause in new[] { "Coral", "Jelly", "Bomb" })
        {
            // Reflection sets the public playerDeath_Coral, playerDeath_Jelly and playerDeath_Bomb
            // fields by name. Each gets its own one-sample clip, so Assert.Same on the death sound
            // tells which cause fired.
            typeof(PlayerController).GetField("playerDeath_" + cause).SetValue(player, AudioClip.Create(cause, 1, 1, 1000, false));
        }
        return player;
    }

    /// <summary>Puts the level's hazard prefab (a section's coral or shooter enemy, the level crab) with its killing part on the player, raised by up.</summary>
    static KillPlayerOnCollide PutOn(PlayerController player, string name, float up = 0f)
    {
        // Every section prefab across all the spawner's stages.
        var sections = GameObject.Find("SectionSpawner").GetComponent<oldSectionCreator>().Stages.SelectMany(s => s.Sections);
        // Coral is the first Spawnable's prefab in any section, Crab comes from the Crabzy enemy
        // point, and any other name is matched against the shooter triggers' enemy prefabs; First
        // throws if nothing matches.
        GameObject prefab = name == "Coral" ? sections.SelectMany(s => s.GetComponentsInChildren<Spawnable>()).First().myPrefab.gameObject
            : name == "Crab" ? GameObject.Find("Crabzy").GetComponent<EnemyPoint>().enemyPrefab
            : sections.SelectMany(s => s.GetComponentsInChildren<ShooterTriggerStay>()).First(s => s.enemyPrefab.name == name).enemyPrefab;
        // Offset of the killing part from the prefab root, subtracted at spawn so the part itself
        // lands on the player.
        Vector3 part = prefab.GetComponentInChildren<KillPlayerOnCollide>().transform.position - prefab.transform.position;
        return UnityEngine.Object.Instantiate(prefab, player.transform.position + Vector3.up * up - part, Quaternion.identity)
            .GetComponentInChildren<KillPlayerOnCollide>();
    }

    [Fact]
    public void Hazards_KillByTheirOwnCause_AndAShieldTakesOneHitThenGivesAGracePeriod()
    {
        foreach (string cause in new[] { "Coral", "Crab", "Jelly", "Bomb", "Fall" })
        {
            InRun(() =>
            {
                PlayerController player = WithOwnDeathClips(PlayerController.Instance);
                // Fall has no hazard; the bomb starts half a unit above the player.
                KillPlayerOnCollide hazard = cause == "Fall" ? null : PutOn(player, cause, cause == "Bomb" ? 0.5f : 0f);
                // Taps for every cause but Fall, so only Fall lets the player drop; up to 600
                // frames.
                int frames = FramesUntil(() => player.IsDead, cause != "Fall", 600, () =>
                {
                    // Holds the bomb above the player each frame so it stays in reach until it
                    // goes off.
                    if (cause == "Bomb" && hazard != null) hazard.transform.position = player.transform.position + Vector3.up * 0.5f;
                });
                Assert.True(player.IsDead, cause + " kills");
                // Crab and Fall get no clip from WithOwnDeathClips, so their expected death clip
                // is null.
                object clip = cause == "Crab" || cause == "Fall" ? null : typeof(PlayerController).GetField("playerDeath_" + cause).GetValue(player);
                Assert.Same(clip, player.playerDeathSound.clip);
                // Only a fall death ends below y −2; the hazard deaths happen higher up.
                Assert.True((cause == "Fall") == (player.transform.position.y < -2f), cause + " dies at y " + player.transform.position.y);
                Assert.True(cause != "Coral" || hazard.shatter.hasShattered, "the coral shatters");
                // More than 90 frames, 1.5 seconds, must pass before the bomb kills.
                Assert.True(cause != "Bomb" || frames > 90, "the bomb warns before it explodes: " + frames + " frames");
                Frames(0.5f);
                // Unity's overloaded equality makes a destroyed object compare equal to null.
                Assert.True(cause != "Bomb" || hazard == null, "the exploded bomb is gone");
            });
        }

        // A separate run with the shield switched on before Play.
        InRun(() =>
        {
            PlayerController player = WithOwnDeathClips(PlayerController.Instance);
            Assert.True(player.HasShield);
            PutOn(player, "Jelly");
            Frames(0.1f);
            Assert.True(!player.IsDead && !player.HasShield && player.IsGracePeriodActive, "the shield takes the hit");
            KillPlayerOnCollide coral = PutOn(player, "Coral");
            Frames(0.1f);
            Assert.True(!player.IsDead && !coral.shatter.hasShattered, "a hit in the grace period is ignored");
            // The grace period is counted in frames while tapping; 100 to 120 frames is about 1.7
            // to 2 seconds.
            int grace = FramesUntil(() => !player.IsGracePeriodActive, true);
            Assert.InRange(grace, 100, 120);
            PutOn(player, "Jelly");
            // Up to 30 frames for the second jelly to kill.
            FramesUntil(() => player.IsDead, true, 30);
            Assert.True(player.IsDead, "after the grace period a hit kills");
            Assert.Same(player.playerDeath_Jelly, player.playerDeathSound.clip);
        }, () => ShieldManager.Instance.ActivateShield());
    }

    [Fact]
    public void SpecialClam_GivesSpeedMeterMusicAndKillingTouch_ThenAllBackToNormal()
    {
        InRun(() =>
        {
            PlayerController player = PlayerController.Instance;
            // The star is placed on the player so it is collected almost at once.
            UnityEngine.Object.Instantiate(StarSpawn._instance.starPrefab, player.transform.position, Quaternion.identity);
            Frames(1.5f, true);

            Assert.True(player.IsSpecial);
            Assert.Equal(3.5f, ScrollManager.Instance.SpeedCurrent, 2);
            Assert.True(GameObject.Find("SpecialMeter") != null, "the special meter shows");
            Assert.Same(MusicManager.Instance.musicTrack_Special, MusicManager.Instance.musicSource.clip);

            GameObject enemy = PutOn(player, "Jelly").gameObject;
            Frames(0.2f, true);
            Assert.True(enemy.GetComponent<SpecialDie>().IsDead, "an enemy touching the special player dies");
            Assert.False(player.IsDead);

            // On the frame the special ends (its manager goes), the speed starts easing back rather than jumping;
            // a blowhole holding the speed then is not the special's exit.
            float drop = 0f, last = ScrollManager.Instance.SpeedCurrent;
            bool ended = false;
            int frames = FramesUntil(() => !player.IsSpecial, true, 420, () =>
            {
                // Records the speed change over the frame the manager disappears; if a blowhole
                // holds the player then, the drop is taken as 0.
                if (!ended && GameObject.Find("SpecialManager") == null)
                {
                    ended = true;
                    drop = player.IsBlowhole ? 0f : last - ScrollManager.Instance.SpeedCurrent;
                }
                last = ScrollManager.Instance.SpeedCurrent;
            });
            // Runs the rest of the 420 frames, so the total time after the special is fixed
            // whenever it ended.
            Frames((420 - frames) / 60f, true);
            Assert.True(ended && drop < 0.2f, "the speed eases back over the exit, not dropping by " + drop + " in a frame");
            Assert.False(player.IsSpecial);
            Assert.True(ScrollManager.Instance.SpeedCurrent < 3f, "speed " + ScrollManager.Instance.SpeedCurrent);
            Assert.Null(GameObject.Find("SpecialMeter"));
            Assert.Same(MusicManager.Instance.musicTrack_Main, MusicManager.Instance.musicSource.clip);
        });
    }

    [Fact]
    public void Blowhole_CapturesThePlayer_LaunchesItUpAClamChain_AndTheScrollFollows()
    {
        InRun(() =>
        {
            PlayerController player = PlayerController.Instance;
            GameObject prefab = GameObject.Find("SectionSpawner").GetComponent<oldSectionCreator>().Stages
                .SelectMany(s => s.Sections).First(s => s.name == "Section_Blowhole");
            // Offset from the section root to its carrot point, subtracted so the carrot point
            // lands on the player.
            Vector3 carrot = prefab.transform.Find("Blowhole/BlowholeForce/CarrotPoint").position - prefab.transform.position;
            // Parented to the sections holder so it moves with the scrolling level.
            UnityEngine.Object.Instantiate(prefab, player.transform.position - carrot, Quaternion.identity,
                ScrollManager.Instance.SectionsHolderTransform);

            bool captured = false, launched = false;
            float topSpeed = 0f;
            // Four seconds sampled frame by frame, recording any capture, any upward launch faster
            // than 2 and the top scroll speed.
            for (int i = 0; i < 240; i++)
            {
                Frames(1f / 60f);
                captured |= player.IsBlowhole;
                launched |= player.IsBlowhole && player.GetComponent<Rigidbody2D>().velocity.y > 2f;
                topSpeed = Mathf.Max(topSpeed, ScrollManager.Instance.SpeedCurrent);
            }
            Assert.True(captured && launched, "the blowhole takes the player and shoots it up");
            Assert.True(topSpeed > 2f, "the scroll follows the launched player: top speed " + topSpeed);
            Assert.False(player.IsBlowhole);
            Assert.Equal(4, ScreenshotManager.inst.lastPriority);
        });
    }

    [Fact]
    public void Share_ACapturedMomentShowsTheSharePanelAtGameOver_AndShareSendsTheScore()
    {
        using var run = new HostRun();
        // After the opening touch, 150 alternating taps 0.22 seconds apart keep the player up for
        // about 33 seconds; 16 more seconds allow game over before Share.
        var commands = new[] { "wait 1", "click Play", "wait 5", "tap left", "wait 0.3", "tap right", "wait 0.33" }
            .Concat(Enumerable.Range(0, 150).SelectMany(i => new[] { i % 2 == 0 ? "tap right" : "tap left", "wait 0.22" }))
            .Concat(new[] { "wait 16", "click Share", "wait 1", "quit" });
        string output = run.Run(commands.ToArray());

        string points = Regex.Match(output, @"GameOver \{.*points=(\d+)\}").Groups[1].Value;
        // The captured moment is written as happy.jpg in the host's data folder.
        Assert.True(File.Exists(Path.Combine(run.DataDir, "happy.jpg")), output);
        // The share message carries the same points as the GameOver line.
        Assert.Matches(@"\[Share\] .*I scored " + points + " points! \\| .*happy.jpg", output);
        Assert.Contains("[Analytics] Share {runs=1, best_score=" + points + ", count=1}", output);
    }
}
