// Tests of what needs no runner scene (profile, small behaviours) and of the rules that
// the game's added classes carry: pause flag, max level, sign-in, game over's coins.
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALVITIA;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// PlayerPrefs, Constants and Host are static and carry over from one test to the next. The
/// constructor therefore resets them before each test, and the assembly attribute runs tests one at
/// a time.
/// </summary>
public class ProfileAndBehaviourTests
{
    public ProfileAndBehaviourTests()
    {
        PlayerPrefs.DeleteAll();
        Constants.Paused = false;
        Scenes.Register();
        Host.Load("MainMenu");
    }

    [Fact]
    public void ProfileLoadsSavesAndRoundTripsItsByteForm()
    {
        // With no saved BOUGHT_BOOTS value, the boots default to GREEN.
        Assert.Equal("GREEN", Constants.getBoughtBoots());
        PlayerPrefs.SetString("Nick", "ann");
        PlayerPrefs.SetInt("Coins", 7);
        PlayerPrefs.SetInt("Tickets", 2);
        PlayerPrefs.SetString("BOUGHT_BOOTS", "RED");
        GameData data = new GameData();
        Assert.Equal(("ann", 7, 2, "RED"), (data.nick, data.coins, data.tikets, data.boots));
        data.tikets = 5;
        data.SaveToPlayerPrefs();
        Assert.Equal(5, PlayerPrefs.GetInt("Tickets", 0));

        // A null nick survives the byte form as null, so the copy gets null rather than an empty
        // string.
        data.nick = null;
        GameData copy = new GameData();
        copy.DeserializeGameData(data.SerializeGameData());
        Assert.Equal((null, 7, 5, "RED"), (copy.nick, copy.coins, copy.tikets, copy.boots));
    }

    [Fact]
    public void PulsarRotatorAndCounterAnimate()
    {
        Pulsar pulsar = new GameObject().AddComponent<Pulsar>();
        ZALVITIA.Rotator rotator = new GameObject().AddComponent<ZALVITIA.Rotator>();
        AnimatedCounter counter = new GameObject().AddComponent<AnimatedCounter>();
        Text text = counter.gameObject.AddComponent<Text>();
        counter.Setup(100, 1f);
        float low = 2, high = 0;
        // 120 frames at 0.02 s each are 2.4 s, so the rotator should have turned 55 × 2.4 = 132
        // degrees about up. After Setup(100, 1f), the counter still reads "0" at frame 45 (0.9 s),
        // shows a value between 1 and 99 at frame 75 (1.5 s), and reaches "100" by the end.
        for (int frame = 1; frame <= 120; frame++)
        {
            Host.Step();
            low = Mathf.Min(low, pulsar.transform.localScale.x);
            high = Mathf.Max(high, pulsar.transform.localScale.x);
            if (frame == 45) Assert.Equal("0", text.text);
            if (frame == 75) Assert.InRange(int.Parse(text.text), 1, 99);
        }
        // Over the 2.4 s, the pulsar's scale should swing between about 0.8 and 1.2.
        Assert.InRange(low, 0.79f, 0.81f);
        Assert.InRange(high, 1.19f, 1.21f);
        Assert.Equal(Quaternion.AngleAxis(55f * 2.4f, Vector3.up) * Vector3.forward, rotator.transform.forward);
        Assert.Equal("100", text.text);
    }

    [Fact]
    public void PauseFlagFollowsTheMenuCommands()
    {
        GameMenu menu = new GameObject().AddComponent<GameMenu>();
        menu.onCommand("pause");
        Assert.True(Constants.GamePaused());
        menu.onCommand("resume");
        Assert.False(Constants.GamePaused());
    }

    [Fact]
    public void MaxLevelSignInAndGameOverCoins()
    {
        Assert.Equal(0, Constants.getMaxLevel());
        Constants.setMaxLevel(3);
        Assert.Equal(3, Constants.getMaxLevel());

        Constants.LoginUser();
        Assert.False(Social.localUser.authenticated);

        PlayerPrefs.SetInt("Coins", 10);
        PlayerPrefs.SetString("Nick", "bo");
        // Coins go from 10 to 14, so game over adds its first argument (4) to the saved coins and
        // leaves the nick alone.
        Constants.GameOver(4, 120f, 16);
        Assert.Equal(14, PlayerPrefs.GetInt("Coins", 0));
        Assert.Equal("bo", PlayerPrefs.GetString("Nick", ""));
    }
}
