// The game's scenes built in code, as Unity would load them, with blank art: boxes for shapes,
// silent clips of a set length, no images. Templates are kept inactive, out of the running scene.
using UnityEngine;
using UnityEngine.UI;
using ZALVITIA;

public static class Scenes
{
    public const int LevelLayer = 8, BlocksLayer = 9, BonusLayer = 10;
    public static bool DebugWindow;
    // The last level scene's parts that the host clicks or prints.
    public static PlayerPhysics Runner;
    public static GameMenu Menu;
    public static LevelUnlocker Unlocker;
    public static GameObject NextLevelButton;
    public static SplashImage[] Images;

    public static void Register()
    {
        Host.SetScenes(("Splash", Splash), ("MainMenu", () => { }), ("Level1", () => Level(false)), ("Level2", () => Level(true)));
    }

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject Template(string name, string tag)
    {
        GameObject go = Make(name, null, tag);
        go.SetActive(false);
        return go;
    }

    static void Box(GameObject go, int layer, Vector3 center, Vector3 size)
    {
        go.layer = layer;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
    }

    static Text Label(string name, Transform parent = null) => Make(name, parent).AddComponent<Text>();

    static void Splash()
    {
        SplashImage first = Make("Logo").AddComponent<SplashImage>();
        first.go = Make("LogoSlide", first.transform);
        first.go.AddComponent<Animator>();
        SplashImage second = Make("Title").AddComponent<SplashImage>();
        second.go = Make("TitleFrame", second.transform);
        Images = new[] { first, second };
        foreach (SplashImage image in Images) image.gameObject.AddComponent<Image>().enabled = false;
        Make("Splash").AddComponent<SplashImages>().splashImages = Images;
    }

    // A track piece: ground on the level layer, and side walls at +-wall where wall > 0.
    static GameObject Piece(string name, float length, float probability, float wall, bool through = true, bool left = false, bool right = false)
    {
        GameObject go = Template(name, "Levelbase");
        Box(go, LevelLayer, new Vector3(0, -0.5f, 0), new Vector3(8, 1, length));
        BaseLevel piece = go.AddComponent<BaseLevel>();
        piece.Length = length;
        piece.Width = 8;
        piece.Probability = probability;
        piece.GoThrough = through;
        piece.GoLeft = left;
        piece.GoRight = right;
        if (wall > 0)
        {
            Box(Make("WallLeft", go.transform, x: -wall - 0.1f), LevelLayer, new Vector3(0, 1, 0), new Vector3(0.2f, 2, length));
            Box(Make("WallRight", go.transform, x: wall + 0.1f), LevelLayer, new Vector3(0, 1, 0), new Vector3(0.2f, 2, length));
        }
        return go;
    }

    static GameObject Obstacle(GameObject go, int penalty, float height, float bottom = 0)
    {
        go.tag = "Looseblock";
        Box(go, BlocksLayer, new Vector3(0, bottom + height / 2, 0), new Vector3(1.2f, height, 0.6f));
        LooseBlock block = go.AddComponent<LooseBlock>();
        block.Penalty = penalty;
        go.AddComponent<Throwable>();
        return go;
    }

    static GameObject Pickup(string name, int coins, int ammo, float probability)
    {
        GameObject go = Template(name, "Bonusblock");
        Box(go, BonusLayer, new Vector3(0, 1, 0), new Vector3(0.5f, 0.5f, 0.5f));
        BonusBlock bonus = go.AddComponent<BonusBlock>();
        bonus.Coins = coins;
        bonus.Ammo = ammo;
        bonus.Probability = probability;
        return go;
    }

    static GameLevel GameLevel(string name, float wall)
    {
        GameLevel level = Make(name).AddComponent<GameLevel>();
        level.LevelLength = 4;
        level.StartBlock = Piece(name + "Start", 16, 1, wall);
        level.EndBlock = Piece(name + "End", 8, 1, wall);
        GameObject fixedPiece = Piece(name + "Fixed", 12, 1, wall);
        fixedPiece.GetComponent<BaseLevel>().RandomGameObjects = false;
        Obstacle(Make("Runaway", fixedPiece.transform, z: 4), 3, 1.6f).GetComponent<LooseBlock>().Moving = 4;
        level.LevelBlocks = new[] { Piece(name + "Straight", 12, 4, wall), Piece(name + "Crossing", 8, 1, 0, false, true, true), fixedPiece };
        level.WorldBlocks = new[] { Template(name + "House", "Untagged"), Template(name + "Tree", "Untagged") };

        LooseBlock low = Obstacle(Template(name + "Barrier", "Looseblock"), 2, 0.8f).GetComponent<LooseBlock>();
        low.LowBlock = true;
        low.Probability = 3;
        low.RandomRotate = 10;
        low.RandomScale = 0.8f;
        LooseBlock high = Obstacle(Template(name + "Bar", "Looseblock"), 2, 1.2f, 1.3f).GetComponent<LooseBlock>();
        high.HiBlock = true;
        high.MinDifficulty = 60;
        high.PlaceLeft = high.PlaceRight = false;
        LooseBlock moving = Obstacle(Template(name + "Cart", "Looseblock"), 3, 1.6f).GetComponent<LooseBlock>();
        moving.Moving = 4;
        moving.MinDifficulty = 55;
        level.LooseBlocks = new[] { low.gameObject, high.gameObject, moving.gameObject };

        GameObject coin = Pickup(name + "Coin", 1, 0, 4);
        coin.AddComponent<Rotator>();
        level.BonusBlocks = new[] { coin, Pickup(name + "Ammo", 0, 3, 1) };
        return level;
    }

    static void Level(bool last)
    {
        GameObject root = Make("Runner", null, "player", 0, 1, 0);
        root.transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
        Box(root, 0, Vector3.zero, new Vector3(0.6f, 1.2f, 0.6f));
        root.GetComponent<BoxCollider>().isTrigger = true;
        PlayerPhysics runner = Runner = root.AddComponent<PlayerPhysics>();
        LevelGenerator generator = root.AddComponent<LevelGenerator>();
        root.AddComponent<AudioSource>();
        root.AddComponent<AudioVolume>();
        GameObject body = Make("Body", root.transform, "Player");
        body.AddComponent<Animation>();
        Make("Boots", body.transform, "Boots").AddComponent<SkinnedMeshRenderer>().material = new Material { name = "blank" };
        runner.FatherObject = Make("Father", root.transform, z: 6).AddComponent<Father>();
        Make("Splash", null, "splash");

        runner.BaseHeight = 1;
        runner.RollHeight = 0.5f;
        runner.ZWidth = 0.5f;
        runner.XWidth = 0.6f;
        runner.JumpVelocity = 0.2f;
        runner.DebugWindow = DebugWindow;
        runner.LevelLayerMask = 1 << LevelLayer;
        runner.BlocksLayerMask = 1 << BlocksLayer;
        runner.BonusLayerMask = 1 << BonusLayer;
        runner.MusicIntro = AudioClip.Create("intro", 3 * 44100, 1, 44100, false);
        runner.MusicLoop = AudioClip.Create("loop", 10 * 44100, 1, 44100, false);
        runner.blueBoots = new Material { name = "blue" };
        runner.redBoots = new Material { name = "red" };
        runner.purpleBoots = new Material { name = "purple" };
        runner.greenBoots = new Material { name = "green" };
        runner.yellowBoots = new Material { name = "yellow" };
        runner.blackBoots = new Material { name = "black" };

        runner.ScoreText = Label("Score");
        runner.DistanceText = Label("Distance");
        runner.TicketsText = Label("Tickets");
        runner.PlaceText = Label("Place");
        runner.BulletsText = Label("Bullets");
        runner.turnLeftButton = Make("TurnLeft");
        runner.turnRightButton = Make("TurnRight");
        runner.fireButton = Make("Fire");
        runner.fireButton.AddComponent<Pulsar>().Wave = 0;
        Make("Swipes").AddComponent<SwipeManager>();

        ResultsMenuAnimation results = Make("Results").AddComponent<ResultsMenuAnimation>();
        results.Panel = Make("Panel");
        results.Header = Make("Header", null, "Untagged", 640, 600);
        results.BtnMenu = Make("BtnMenu", null, "Untagged", 440, 100);
        results.BtnRestart = Make("BtnRestart", null, "Untagged", 640, 100);
        results.BtnTicket = Make("BtnTicket", null, "Untagged", 840, 100);
        results.Coin = Make("Coin");
        results.Flag = Make("Flag");
        results.Cup = Make("Cup");
        results.CoinText = Label("CoinText").gameObject;
        results.FlagText = Label("FlagText").gameObject;
        results.CupText = Label("CupText").gameObject;
        results.SumText = Label("SumText").gameObject;
        foreach (GameObject text in new[] { results.CoinText, results.FlagText, results.CupText, results.SumText })
        {
            text.AddComponent<AnimatedCounter>();
        }
        runner.gameMenu = Menu = Make("GameMenu").AddComponent<GameMenu>();
        Menu.resultsMenu = results;
        Unlocker = Make("Unlocker").AddComponent<LevelUnlocker>();
        Unlocker.levelText = Unlocker.gameObject.AddComponent<Text>();
        NextLevelButton = Make("NextLevelButton");
        NextLevelButton.AddComponent<DisableIfNoNextLevel>();

        generator.WorldRoot = Make("WorldRoot", null, "WorldRoot");
        generator.BlockStep = 1.5f;
        generator.levelSequence = new[] { GameLevelTag.OUTDOORS, GameLevelTag.HOTEL };
        generator.OutdoorsLevel = GameLevel("Outdoors", 0);
        generator.IndoorsLevel = GameLevel("Hotel", 1.9f);
        GameObject bullet = Template("Bullet", "Untagged");
        bullet.AddComponent<Bullet>();
        runner.BulletObject = bullet;
    }
}
