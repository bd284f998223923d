// The example program, the project's start: it does Unity's part and no more. It builds the scenes
// in code (Scenes.cs), runs the frame loop and feeds the timed input given on its command line.
//   dotnet run --project example -- [scene] [seconds] [seed] [time:action ...] [boots=COLOUR] [--debug]
// Actions: keys W A S D UpArrow DownArrow LeftArrow RightArrow Space; swipe-up, swipe-down,
// swipe-left, swipe-right; clicks: pause resume restart menu unlock (the GameMenu's commands),
// unlock-level (LevelUnlocker.unlock) and close (ResultsMenuAnimation.CloseMenu).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZALVITIA;

static class Program
{
    static int Main(string[] args)
    {
        string scene = "Level1";
        float seconds = 20;
        int seed = 1, position = 0;
        List<(float time, string action)> input = new List<(float, string)>();
        foreach (string arg in args)
        {
            string[] parts = arg.Split(':', '=');
            if (arg == "--debug") Scenes.DebugWindow = true;
            else if (parts[0] == "boots") PlayerPrefs.SetString("BOUGHT_BOOTS", parts[1]);
            else if (parts.Length == 2) input.Add((float.Parse(parts[0], CultureInfo.InvariantCulture), parts[1]));
            else if (position++ == 0) scene = arg;
            else if (position == 2) seconds = float.Parse(arg, CultureInfo.InvariantCulture);
            else seed = int.Parse(arg);
        }
        UnityEngine.Random.InitState(seed);
        Scenes.Register();
        Host.Load(scene);
        Console.WriteLine("[host] scene " + Host.SceneName);
        int frames = (int)Math.Round(seconds / Time.deltaTime);
        for (int frame = 1; frame <= frames; frame++)
        {
            foreach (var item in input.Where(i => (int)Math.Round(i.time / Time.deltaTime) == frame))
            {
                Console.WriteLine(FormattableString.Invariant($"[host] {item.time:F2}s {item.action}"));
                Act(item.action);
            }
            string before = Host.SceneName;
            Host.Step();
            if (Host.SceneName != before) Console.WriteLine("[host] scene " + Host.SceneName);
            if (frame % 25 == 0) Status();
        }
        Report();
        return 0;
    }

    static void Act(string action)
    {
        Vector3 centre = new Vector3(640, 360, 0);
        if (Enum.TryParse(action, out KeyCode key)) Host.Press(key);
        else if (action == "swipe-up") Host.Drag(centre, centre + new Vector3(0, 200, 0));
        else if (action == "swipe-down") Host.Drag(centre, centre - new Vector3(0, 200, 0));
        else if (action == "swipe-left") Host.Drag(centre, centre - new Vector3(200, 0, 0));
        else if (action == "swipe-right") Host.Drag(centre, centre + new Vector3(200, 0, 0));
        else if (action == "unlock-level" && Scenes.Unlocker) Scenes.Unlocker.unlock();
        else if (action == "close" && Scenes.Menu) Scenes.Menu.resultsMenu.CloseMenu();
        else if (Scenes.Menu) Scenes.Menu.onCommand(action);
    }

    static string Text(PlayerPhysics runner, Func<ResultsMenuAnimation, GameObject> part) =>
        part(runner.gameMenu.resultsMenu).GetComponent<Text>().text;

    // Every half second: the splash images, or the runner, the world and the music.
    static void Status()
    {
        string line = FormattableString.Invariant($"[{Time.time:F2}s]");
        if (Host.SceneName == "Splash")
        {
            foreach (SplashImage image in Scenes.Images)
            {
                Image picture = image.GetComponent<Image>();
                Animator animator = image.go.GetComponent<Animator>();
                line += $" {image.gameObject.name}: shown={picture.enabled} fill={picture.fillAmount:F2}" + (animator ? " SlideOut=" + animator.GetBool("SlideOut") : "");
            }
        }
        else if (Scenes.Runner)
        {
            PlayerPhysics r = Scenes.Runner;
            Transform world = r.GetComponent<LevelGenerator>().WorldRoot.transform;
            line += FormattableString.Invariant($" distance={r.Distance:F1} score={r.Score} bullets={r.Bullets} penalty={r.currentPenalty} lane={r.CRoad} y={r.transform.position.y:F2} ground={r.OnGround} rolling={r.IsRolling}")
                + $" world-forward={world.forward} father-z={r.FatherObject.transform.localPosition.z:F1} music={r.GetComponent<AudioSource>().clip?.name} paused={Constants.GamePaused()} physics={r.PhysicsActive}";
        }
        else return;
        Console.WriteLine(line);
    }

    static void Report()
    {
        Console.WriteLine("scene: " + Host.SceneName);
        if (Host.SceneName.StartsWith("Level"))
        {
            PlayerPhysics r = Scenes.Runner;
            Console.WriteLine($"HUD: score={r.ScoreText.text} distance={r.DistanceText.text} tickets={r.TicketsText.text} place={r.PlaceText.text} bullets={r.BulletsText.text}");
            Console.WriteLine($"results: coins={Text(r, m => m.CoinText)} distance={Text(r, m => m.FlagText)} cup={Text(r, m => m.CupText)} total={Text(r, m => m.SumText)} (TotalScore {r.TotalScore})");
            Console.WriteLine("unlocker: " + (Scenes.Unlocker ? Scenes.Unlocker.levelText.text : "removed"));
            Console.WriteLine("next level button: " + (Scenes.NextLevelButton ? "shown" : "removed"));
            Console.WriteLine("boots: " + GameObject.FindGameObjectWithTag("Boots").GetComponent<SkinnedMeshRenderer>().material.name);
            foreach (string line in GUI.lines.Where(l => l != "")) Console.WriteLine("debug: " + line);
        }
        Console.WriteLine($"profile: coins={PlayerPrefs.GetInt("Coins", 0)} max level={Constants.getMaxLevel()} boots={Constants.getBoughtBoots()}");
    }
}
