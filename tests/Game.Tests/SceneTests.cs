// Tests of what the game does in a scene, on the example's scene builders and the stand-in's frame
// loop, then of the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALVITIA;

public class SceneTests
{
    /// <summary>
    /// pieces, loose and bonus hold OutdoorsLevel's original template arrays. They are captured
    /// before Load trims the levels, so tests can still place any template.
    /// </summary>
    PlayerPhysics runner;
    LevelGenerator gen;
    GameObject[] pieces, loose, bonus;

    /// <summary>
    /// Resets the static state that the previous test may have changed; parallel runs are off for
    /// the assembly.
    /// </summary>
    public SceneTests()
    {
        PlayerPrefs.DeleteAll();
        Constants.Paused = false;
        Scenes.DebugWindow = false;
        Scenes.Register();
    }

    // Loads a level and runs its first frame; by default both levels have only straight pieces
    // with nothing on them.
    void Load(string scene = "Level1", Action<GameLevel> setup = null)
    {
        // A fixed seed makes the generated track the same on every run of a test.
        UnityEngine.Random.InitState(3);
        Host.Load(scene);
        runner = Scenes.Runner;
        gen = runner.GetComponent<LevelGenerator>();
        (pieces, loose, bonus) = (gen.OutdoorsLevel.LevelBlocks, gen.OutdoorsLevel.LooseBlocks, gen.OutdoorsLevel.BonusBlocks);
        // Both levels are trimmed to their first piece with no loose blocks before setup runs. A
        // setup can therefore restore or override the lists, and the Host.Step below makes the
        // first frame use the altered lists.
        foreach (GameLevel level in new[] { gen.OutdoorsLevel, gen.IndoorsLevel })
        {
            level.LooseBlocks = new GameObject[0];
            level.LevelBlocks = new[] { level.LevelBlocks[0] };
            setup?.Invoke(level);
        }
        Host.Step();
    }

    GameObject Put(GameObject template, float x, float z)
    {
        // Puts a copy of a template on the ground at lane x, z ahead, and registers it with the
        // generator through AddGameBlock.
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(template, new Vector3(x, 0, z), Quaternion.identity);
        gen.AddGameBlock(go);
        return go;
    }

    void StepUntil(Func<bool> done, int most = 1000)
    {
        // Gives up after most frames; the assert then fails the test instead of letting it loop
        // forever.
        for (int i = 0; i < most && !done(); i++) Host.Step();
        Assert.True(done());
    }

    /// <summary>
    /// Casts from height 5 straight down for 10 units, against the runner's level layers only.
    /// Gives null when nothing is hit or the hit object has no BaseLevel.
    /// </summary>
    BaseLevel Ground(float x, float z) =>
        Physics.Raycast(new Vector3(x, 5, z), -Vector3.up, out RaycastHit hit, 10, runner.LevelLayerMask) ? hit.collider.GetComponent<BaseLevel>() : null;

    // The pieces under the centre line, nearest first.
    List<BaseLevel> Track() =>
        Enumerable.Range(0, 150).Select(z => Ground(0, z)).Where(p => p != null).Distinct().ToList();

    string Text(GameObject go) => go.GetComponent<Text>().text;

    [Fact]
    public void SplashShowsItsImagesInOrderThenLoadsTheMainMenu()
    {
        // Frames run at Time.deltaTime, 0.02 s by default, so 50 frames are 1 s. In this test the
        // first image is showing and sliding out at 1 s, the second is half filled at 3.5 s and
        // full at 5 s, and MainMenu loads between 5 s and 5.2 s.
        Host.Load("Splash");
        Image first = Scenes.Images[0].GetComponent<Image>(), second = Scenes.Images[1].GetComponent<Image>();
        Animator slide = Scenes.Images[0].go.GetComponent<Animator>();
        Host.Step(50);
        Assert.True(first.enabled && slide.GetBool("SlideOut"));
        Assert.False(second.enabled);
        Host.Step(125);
        Assert.False(first.enabled || slide.GetBool("SlideOut"));
        Assert.True(second.enabled);
        Assert.InRange(second.fillAmount, 0.4f, 0.6f);
        Host.Step(75);
        Assert.Equal(1f, second.fillAmount);
        Assert.Equal("Splash", Host.SceneName);
        Host.Step(10);
        Assert.Equal("MainMenu", Host.SceneName);
    }

    [Fact]
    public void TrackStartsAtTheOriginGrowsAheadScrollsAndDropsBehind()
    {
        Load();
        Host.Step(20);
        BaseLevel first = Ground(0, 0.5f);
        Assert.Equal(0, first.Offset);
        // After 20 frames, the generator has already laid pieces out past z = 90.
        Assert.True(Track().Last().transform.position.z > 90);
        float z = first.transform.position.z;
        Host.Step();
        // Each frame the track moves back by exactly gen.Speed.z; the check holds to 4 decimals.
        Assert.Equal(z - gen.Speed.z, first.transform.position.z, 4);
        Host.Step(750);
        // A destroyed piece compares equal to null through Object's ==, so this checks that the
        // start piece has been dropped behind the runner.
        Assert.True(first == null);
        Assert.True(Track().Last().transform.position.z > 90);
    }

    [Fact]
    public void RunnerKeepsToTheGroundAndSpeedsUpWithMusicAndHud()
    {
        // The saved volume of 0.5 is applied to the music source when the level loads.
        PlayerPrefs.SetFloat("Volume", 0.5f);
        Load();
        AudioSource music = runner.GetComponent<AudioSource>();
        Assert.Equal(("intro", 0.5f), (music.clip.name, music.volume));
        float force = runner.BaseForce;
        // 200 frames (4 s) on flat ground leave the runner at height 1, raise BaseForce by exactly
        // one ForceAdd, and switch the music from intro to loop. The HUD shows the distance cut to
        // an integer.
        Host.Step(200);
        Assert.Equal(1f, runner.transform.position.y, 3);
        Assert.True(runner.OnGround);
        Assert.True(runner.Distance > 5);
        Assert.Equal(((int)runner.Distance).ToString(), runner.DistanceText.text);
        Assert.Equal(force + runner.ForceAdd, runner.BaseForce, 5);
        Assert.Equal(("loop", true), (music.clip.name, music.isPlaying));
        Assert.Equal(("0", "0", "1"), (runner.TicketsText.text, runner.BulletsText.text, runner.PlaceText.text));
    }

    [Fact]
    public void KeysAndSwipesJumpRollAndChangeLane()
    {
        Load();
        Host.Press(KeyCode.A);
        Host.Step();
        Assert.Equal(-1.5f, runner.CRoad);
        // A 200-pixel horizontal drag counts as a swipe. Together with the right arrow it takes
        // the runner from -1.5 to 1.5, two lane steps of 1.5.
        Host.Drag(Vector3.zero, new Vector3(200, 0, 0));
        Host.Step(3);
        Host.Press(KeyCode.RightArrow);
        Host.Step();
        Assert.Equal(1.5f, runner.CRoad);
        Host.Drag(Vector3.zero, new Vector3(0, 200, 0));
        Host.Step(20);
        Assert.True(runner.transform.position.y > 2);
        // S pressed in mid-air pulls the runner down before landing. A downward swipe on the
        // ground starts a roll, and W after the roll jumps above 2 again.
        Host.Press(KeyCode.S);
        float top = runner.transform.position.y;
        Host.Step(10);
        Assert.True(runner.transform.position.y < top);
        StepUntil(() => runner.OnGround);
        Host.Drag(Vector3.zero, new Vector3(0, -200, 0));
        Host.Step(3);
        Assert.True(runner.IsRolling);
        Host.Step(60);
        Host.Press(KeyCode.W);
        Host.Step(20);
        Assert.True(runner.transform.position.y > 2);
    }

    [Fact]
    public void CrossingTurnsTheWorldFromAQueuedOrAFastInput()
    {
        // The first pass presses A twice, 10 frames apart; the second A leaves the lane at -1.5,
        // and the turn to +90 degrees follows from those presses alone. The second pass waits
        // until a left-turning crossing is within 1 unit of the runner and presses D, which turns
        // the world to -90 degrees. In both passes the runner must still be running 200 frames
        // later.
        foreach (bool queued in new[] { true, false })
        {
            Load(setup: level => level.StartBlock = pieces[1]);
            Transform world = gen.WorldRoot.transform;
            if (queued)
            {
                Host.Press(KeyCode.A);
                Host.Step(10);
                Host.Press(KeyCode.A);
                Host.Step();
                Assert.Equal(-1.5f, runner.CRoad);
            }
            else
            {
                StepUntil(() => Ground(0, 0.5f).GoLeft && Mathf.Abs(Ground(0, 0.5f).transform.position.z) < 1);
                Host.Press(KeyCode.D);
            }
            StepUntil(() => gen.IsRotating());
            StepUntil(() => !gen.IsRotating());
            Assert.Equal(Quaternion.AngleAxis(queued ? 90 : -90, Vector3.up) * Vector3.forward, world.forward);
            Host.Step(200);
            Assert.True(runner.PhysicsActive);
        }
    }

    [Fact]
    public void PickupsAddCoinsOrAmmoAndSink()
    {
        Load();
        // The coin at z = 3 is reached by frame 40; it scores 1 and sinks below -3. The ammo at z
        // = 6 is reached by frame 80; it gives 3 bullets from 0 and sets the fire button's pulse
        // to 0.2. Both are destroyed 50 frames later.
        GameObject coin = Put(bonus[0], 0, 3), ammo = Put(bonus[1], 0, 6);
        Host.Step(40);
        Assert.Equal((1, "1"), (runner.Score, runner.ScoreText.text));
        Assert.True(coin.transform.position.y < -3);
        Host.Step(40);
        Assert.Equal((3, "3"), (runner.Bullets, runner.BulletsText.text));
        Assert.Equal(0.2f, runner.fireButton.GetComponent<Pulsar>().Wave);
        Host.Step(50);
        Assert.True(coin == null && ammo == null);
    }

    [Fact]
    public void HitsAddPenaltyBringTheChaserAndLoseAtMaxPenalty()
    {
        Load();
        // The barrier at z = 3 gives penalty 2, brings the chaser to local z 4 and is thrown. The
        // cart at z = 8 then takes the penalty to 5, which stops the runner's physics.
        GameObject barrier = Put(loose[0], 0, 3);
        Put(loose[2], 0, 8);
        Host.Step(40);
        Assert.Equal(2, runner.currentPenalty);
        Assert.Equal(4f, runner.FatherObject.transform.localPosition.z);
        Assert.True(barrier.GetComponent<Throwable>().IsThrowed());
        Host.Step(60);
        Assert.Equal(5, runner.currentPenalty);
        Assert.False(runner.PhysicsActive);
    }

    [Fact]
    public void BulletRemovesTheFirstObstacleAndStopsThePulsing()
    {
        Load();
        // One bullet, fired with Space, sinks the cart at z = 12 and stops the fire button
        // pulsing. With the cart gone, no penalty comes in the next 100 frames.
        runner.AddAmmo(1);
        GameObject cart = Put(loose[2], 0, 12);
        Host.Press(KeyCode.Space);
        Host.Step(30);
        Assert.True(cart.transform.position.y < -3);
        Assert.Equal((0, "0"), (runner.Bullets, runner.BulletsText.text));
        Assert.Equal(0f, runner.fireButton.GetComponent<Pulsar>().Wave);
        Host.Step(100);
        Assert.Equal(0, runner.currentPenalty);
    }

    // Runs onto a crossing without turning, after a coin, until the runner falls off its end.
    void RunOffTheTrack()
    {
        // Pieces[1] is a crossing; with no turn pressed, the runner runs off its end, with a score
        // of 1 from the coin.
        Load(setup: level => level.StartBlock = pieces[1]);
        Put(bonus[0], 0, 3);
        StepUntil(() => !runner.PhysicsActive);
    }

    [Fact]
    public void GameOverStopsTheRunScoresAndOpensTheResults()
    {
        RunOffTheTrack();
        Host.Step();
        Assert.Equal(Vector3.zero, gen.Speed);
        Assert.False(runner.turnLeftButton.activeSelf || runner.turnRightButton.activeSelf);
        // Total score is the coin count plus a tenth of the distance, cut to an integer: with 1
        // coin and distance 37.4, that is 1 + 3 = 4.
        Assert.Equal(1 + (int)(runner.Distance * 0.1f), runner.TotalScore);
        // The game-over sound is still playing one frame after the fall and has ended within 50
        // more frames. By then the run's single coin has been saved.
        Assert.True(runner.GetComponent<AudioSource>().isPlaying);
        Host.Step(50);
        Assert.False(runner.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("Coins", 0));
        Assert.NotEqual(new Vector3(1, 1), runner.gameMenu.resultsMenu.Panel.transform.localScale);
    }

    [Fact]
    public void ResultsCountUpCloseAndTheirCommandsLoadScenes()
    {
        RunOffTheTrack();
        ResultsMenuAnimation results = runner.gameMenu.resultsMenu;
        Host.Step(300);
        // After 300 frames the results panel is at full scale (z stays 0), the header stands at y
        // 600, the menu button at y 100, and each text shows the run's figures.
        Assert.Equal(new Vector3(1, 1), results.Panel.transform.localScale);
        Assert.Equal((results.Header.transform.position.y, results.BtnMenu.transform.position.y), (600f, 100f));
        Assert.Equal(("1", ((int)runner.Distance).ToString(), "1", runner.TotalScore.ToString()),
            (Text(results.CoinText), Text(results.FlagText), Text(results.CupText), Text(results.SumText)));
        results.CloseMenu();
        Host.Step(30);
        // Closing moves the panel to 1.5 × 720 = 1080, above the screen.
        Assert.Equal(Screen.height * 1.5f, results.transform.position.y);
        runner.gameMenu.onCommand("restart");
        Host.Step();
        Assert.Equal("Level1", Host.SceneName);
        // The restart replaces the runner: the old one is destroyed and a new one exists. The test
        // goes on through Scenes.Menu, because the old gameMenu belonged to the unloaded scene.
        Assert.True(runner == null && Scenes.Runner != null);
        Scenes.Menu.onCommand("menu");
        Host.Step();
        Assert.Equal("MainMenu", Host.SceneName);
    }

    [Fact]
    public void PauseHoldsTheWorldAndTheRunner()
    {
        Load();
        BaseLevel first = Ground(0, 0.5f);
        runner.gameMenu.onCommand("pause");
        (float distance, float z) = (runner.Distance, first.transform.position.z);
        // W pressed while paused must neither jump nor move anything for 50 frames; 5 frames after
        // resuming, both distance and track are moving again.
        Host.Press(KeyCode.W);
        Host.Step(50);
        Assert.Equal((distance, z, 1f), (runner.Distance, first.transform.position.z, runner.transform.position.y));
        runner.gameMenu.onCommand("resume");
        Host.Step(5);
        Assert.True(runner.Distance > distance && first.transform.position.z < z);
    }

    [Fact]
    public void RunStartsWithTheMenuTweenAndASignInTry()
    {
        Load();
        Host.Step(5);
        Transform menu = runner.gameMenu.transform;
        // The menu tween is partway through after 5 frames and complete by 30.
        Assert.InRange(menu.localScale.x, 0.01f, 0.99f);
        Host.Step(25);
        Assert.Equal(new Vector3(1, 1, 1), menu.localScale);
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void BootsTakeTheSavedColourOrGreen()
    {
        Load();
        SkinnedMeshRenderer boots = GameObject.FindGameObjectWithTag("Boots").GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(runner.greenBoots, boots.material);
        PlayerPrefs.SetString("BOUGHT_BOOTS", "RED");
        Load();
        boots = GameObject.FindGameObjectWithTag("Boots").GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(runner.redBoots, boots.material);
        // An unknown saved colour falls back to a material named "blank", not to green.
        PlayerPrefs.SetString("BOUGHT_BOOTS", "PINK");
        Load();
        boots = GameObject.FindGameObjectWithTag("Boots").GetComponent<SkinnedMeshRenderer>();
        Assert.Equal("blank", boots.material.name);
    }

    [Fact]
    public void LevelsUnlockAndTheLastHasNoNextLevel()
    {
        Load();
        // Level1 offers "Unlock level: 2". Unlocking sets the max level to 3 and removes the
        // unlocker, and a reload of Level1 shows no unlocker because the max level is kept in
        // static state. Level2 is the last level, so it has no next-level button.
        Assert.Equal("Unlock level: 2", Scenes.Unlocker.levelText.text);
        Assert.True(Scenes.NextLevelButton);
        Scenes.Unlocker.unlock();
        Assert.Equal(3, Constants.getMaxLevel());
        Assert.True(Scenes.Unlocker == null);
        Load();
        Assert.True(Scenes.Unlocker == null);
        Load("Level2");
        Assert.Equal("Unlock level: 3", Scenes.Unlocker.levelText.text);
        Assert.False(Scenes.NextLevelButton);
    }

    [Fact]
    public void DebugWindowShowsTheRunnersState()
    {
        Scenes.DebugWindow = true;
        Load();
        Host.Step();
        // Load's first frame plus this step give two frames. The list pins the exact text and
        // order of every line, starting with an empty box string.
        Assert.Equal(new[] { "", "Height: 1", "Length: 5", "distanceToRight: 5", "distanceToLeft: 5", "Penalty: 0 (0)", "Speed: 5 m/s",
            "IsRolling: False(0)", "OnGround: True", "PhysicsActive: True", "Level base  F0" }, GUI.lines);
    }

    [Fact]
    public void WeightedPickTakesOnlyPiecesWithWeight()
    {
        Load(setup: level =>
        {
            level.LevelBlocks = pieces;
            pieces[0].GetComponent<BaseLevel>().Probability = 0;
            pieces[1].GetComponent<BaseLevel>().Probability = 0;
        });
        Host.Step(20);
        List<BaseLevel> track = Track();
        Assert.True(track.Count > 5);
        Assert.All(track.Skip(1).Take(3), piece => Assert.False(piece.RandomGameObjects));

        // A fixed piece's moving obstacle runs at the runner once it is within Moving * BlockStep.
        Transform cart = track[1].GetComponentsInChildren<LooseBlock>()[0].transform;
        StepUntil(() => cart.position.z < 5);
        float z = cart.position.z;
        Host.Step();
        // Once triggered, the cart closes by 2 × Speed.z per frame: the track's own scroll plus an
        // equal speed of its own.
        Assert.Equal(z - 2 * gen.Speed.z, cart.position.z, 4);
    }

    [Fact]
    public void LaneIsClampedAndWallsBounceTheRunnerBack()
    {
        Load();
        // An out-of-range lane of 5 is clamped to RightRoad within one frame.
        runner.CRoad = 5;
        Host.Step();
        Assert.Equal(runner.RightRoad, runner.CRoad);
        runner.CRoad = 0;
        // A thin wall at x = 2, on the level layer and 20 units long beside the lane, makes a
        // right move from lane 0 bounce back to 0.
        GameObject wall = new GameObject { layer = Scenes.LevelLayer };
        wall.transform.position = new Vector3(2, 1, 0);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 2, 20);
        Host.Step(20);
        Host.Press(KeyCode.D);
        Host.Step(20);
        Assert.Equal(0f, runner.CRoad);
    }

    [Fact]
    public void LevelEndsWithItsEndPieceAfterLevelLengthAndTheNextFollowsWrapping()
    {
        Load();
        Host.Step(300);
        // Pieces further back than z = -6 are left out. The end piece (Length 8) has Offset 4, the
        // first HOTEL piece with Offset 0 comes right after it, and six pieces after the end piece
        // the track is OUTDOORS again.
        List<BaseLevel> track = Track().Where(p => p.transform.position.z > -6).ToList();
        List<GameLevelTag> tags = track.Select(p => p.levelTag).ToList();
        int end = track.FindIndex(p => p.Length == 8);
        Assert.Equal(4, track[end].Offset);
        Assert.Equal((GameLevelTag.HOTEL, 0), (track[end + 1].levelTag, track[end + 1].Offset));
        Assert.Equal(GameLevelTag.OUTDOORS, track[end + 6].levelTag);
    }

    [Fact]
    public void PenaltyDropsByOneEachPenaltyTime()
    {
        Load();
        Put(loose[0], 0, 3);
        Host.Step(40);
        Assert.Equal(2, runner.currentPenalty);
        // PenaltyTime divided by the frame time is one PenaltyTime of frames; after it the penalty
        // drops from 2 to 1 and the chaser falls back from local z 4 to 5.
        Host.Step((int)(runner.PenaltyTime / Time.deltaTime));
        Assert.Equal(1, runner.currentPenalty);
        Assert.Equal(5f, runner.FatherObject.transform.localPosition.z);
    }

    [Fact]
    public void RollingPassesUnderHighAndJumpingOverLowObstacles()
    {
        // Each triple gives a template, a key and the expected penalty. Rolling passes under
        // loose[1], jumping clears loose[0], and rolling into loose[0] costs 2.
        foreach (var (obstacle, key, penalty) in new[] { (1, KeyCode.S, 0), (0, KeyCode.W, 0), (0, KeyCode.S, 2) })
        {
            Load();
            Put(loose[obstacle], 0, 4);
            Host.Press(key);
            Host.Step(60);
            Assert.Equal(penalty, runner.currentPenalty);
        }
    }

    [Fact]
    public void HitObstacleCountsOnce()
    {
        Load();
        LooseBlock barrier = Put(loose[0], 0, 3).GetComponent<LooseBlock>();
        Host.Step(40);
        Animation body = GameObject.FindGameObjectWithTag("Player").GetComponent<Animation>();
        int played = body.played.Count;
        // A second report of the same barrier adds no penalty and plays no further animation.
        runner.MayBeLoose(barrier, "again");
        Assert.Equal((2, played), (runner.currentPenalty, body.played.Count));
    }

    [Fact]
    public void RestartCountdownReloadsTheLevel()
    {
        RunOffTheTrack();
        // 50 + 49 × 50 = 2500 frames (50 s at 0.02 s) are still before the reload. Within 60 more
        // frames Level1 reloads with a new runner.
        Host.Step(50 + 49 * 50);
        Assert.Equal(runner, Scenes.Runner);
        Host.Step(60);
        Assert.True(runner == null && Scenes.Runner != null);
        Assert.Equal("Level1", Host.SceneName);
    }
}
