// The start: an example host that does the engine's part. It builds the two scenes as their scene files
// would, with blank placeholder sprites, loads the main menu and plays it from typed commands (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EVP;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds of game time that each engine frame covers, so "wait 1" runs 50 frames.
    /// </summary>
    public const float Step = 0.02f;

    public static void Main()
    {
        Start();
        Debug.Log("Bus stops at x = 100 and 200, the route ends at 300. Type a command a line (see README).");
        string line;
        // The quitting flag is checked before each read, so a command that quits ends the loop
        // without reading the lines after it.
        while (!Application.quitting && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    // A fresh run: a new engine and ad SDK, the two scenes, and the main menu loaded.
    public static void Start()
    {
        // Reset drops every object, coroutine, scene, saved preference and clock value, so each
        // call starts from the same state.
        Engine.Reset();
        // A new ad object replaces the shared one, dropping the handlers and the loaded video that
        // an earlier run left on it.
        RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        Engine.Register(0, "MainMenu", MainMenu);
        Engine.Register(1, "Game", Game);
        // LoadScene only records the index; the frame stepped next builds the menu and runs Awake
        // and Start on its active scripts.
        SceneManager.LoadScene(0);
        Engine.Step(Step);
    }

    // A drive or a button press runs one frame after it.
    public static void Command(string line)
    {
        // Repeated spaces give no empty words, so "drive  100" still reads as two words.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (word.Length == 0)
        {
            return;
        }
        // Every word after the first must parse as a number in the invariant culture, or the
        // FormatException leaves Command; "drive 100 5" gives [100, 5].
        float[] number = word.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        // Only an active object is found, so in the menu, whose buses carry no tag, this is null,
        // and a "drive" falls through to Press, which finds no such button.
        GameObject bus = GameObject.FindWithTag("Player");
        if (word[0] == "wait")
        {
            // The frame count is rounded: "wait 0.5" with the 0.02 step runs 25 frames.
            Engine.Run(number[0], Step);
        }
        else if (word[0] == "show")
        {
            Show(bus);
        }
        else if (word[0] == "drive" && bus != null)
        {
            // The bus is placed on the road line with z set to 0, and the frame that follows moves
            // it by velocity times the frame time, so "drive 100 5" ends at x 100.1 before
            // triggers are checked.
            bus.transform.position = new Vector3(number[0], 0, 0);
            bus.GetComponent<Rigidbody>().velocity = new Vector3(number.Length > 1 ? number[1] : 0, 0, 0);
            Engine.Step(Step);
        }
        else
        {
            // Numbers are cut to whole ints for the button's parameters, so "LevelSelection 2.9"
            // passes 2.
            Press(word[0], number.Select(n => (object)(int)n).ToArray());
        }
    }

    static void Press(string name, object[] args)
    {
        // Scripts are searched in creation order, inactive objects included, and the first is
        // taken whose own type declares a public instance method of that name with that many
        // parameters; inherited methods don't match.
        MonoBehaviour script = Engine.objects.SelectMany(g => g.components).OfType<MonoBehaviour>().FirstOrDefault(s =>
            s.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.GetParameters().Length == args.Length);
        if (script == null)
        {
            Debug.Log("No button " + name + " with " + args.Length + " number(s) here");
            return;
        }
        // Send logs an exception from the button instead of letting it leave the command.
        Engine.Send(script, name, args);
        Engine.Step(Step);
    }

    static void Show(GameObject bus)
    {
        // Saved preferences print in key order, because the store is a sorted dictionary.
        Debug.Log("Scene " + SceneManager.GetActiveScene().name + "; saved " + string.Join(" ", PlayerPrefs.saved.Select(p => p.Key + "=" + p.Value))
            + "; time scale " + Time.timeScale + "; sound paused " + AudioListener.pause);
        if (bus != null)
        {
            Debug.Log("Bus at " + bus.transform.position + ", speed " + bus.GetComponent<Rigidbody>().velocity.magnitude);
        }
        // Only objects active in the hierarchy are listed, each with its text in quotes or its
        // image's sprite name and fill.
        Debug.Log(string.Join(", ", Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.name
            + (g.GetComponent<Text>() is Text t ? " \"" + t.text + "\"" : "")
            + (g.GetComponent<Image>() is Image i ? " [" + i.sprite?.name + " " + i.fillAmount + "]" : ""))));
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged", float x = 0, float z = 0)
    {
        // With a parent, x and z are offsets from it, since a child's position is its parent's
        // position plus its local one.
        GameObject g = new GameObject(name) { tag = tag, activeSelf = active };
        g.transform.parent = parent?.transform;
        g.transform.localPosition = new Vector3(x, 0, z);
        return g;
    }

    static void Collide(GameObject g, float radius, bool isTrigger)
    {
        Collider collider = g.AddComponent<Collider>();
        collider.radius = radius;
        collider.isTrigger = isTrigger;
    }

    /// <summary>
    /// Calls make with 0 up to count - 1, in order.
    /// </summary>
    static T[] Many<T>(int count, Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();

    // The three control images show the unselected looks, sprites 3 to 5.
    static void Controls(out Image[] images, out Sprite[] sprites)
    {
        string[] look = { "Arrow", "Tilt", "Steering" };
        // Sprites 0 to 2 are the "on" looks and 3 to 5 the "off" looks, both in Arrow, Tilt,
        // Steering order, so control c uses sprite c and sprite c + 3.
        sprites = look.Select(l => l + " on").Concat(look.Select(l => l + " off")).Select(n => new Sprite { name = n }).ToArray();
        images = Many(3, c => Make(look[c] + "Btn").AddComponent<Image>());
        for (int c = 0; c < 3; c++)
        {
            images[c].sprite = sprites[c + 3];
        }
    }

    static void MainMenu()
    {
        MainMenuManager menu = Make("MainMenuManager").AddComponent<MainMenuManager>();
        menu.scoreText = Make("Coins").AddComponent<Text>();
        menu.SoundOnBtn = Make("SoundOnBtn");
        menu.SoundOffBtn = Make("SoundOffBtn");
        // The price text is the buy button's first child, which is where GetChild(0) finds it.
        menu.buyButton = Make("BuyButton", null, false);
        Make("Price", menu.buyButton).AddComponent<Text>();
        menu.MoreCash = Make("MoreCash", null, false);
        menu.Busselection = Make("BusSelection", null, false);
        menu.levelSelection = Make("LevelSelection", null, false);
        menu.bus = Many(3, b => Make("Bus " + b, null, false));
        // One price for each of the three buses, by index.
        menu.price = new[] { 0, 3000, 6000 };
        menu.LevelButton = Many(9, l => Make("Level " + l, menu.levelSelection));
        menu.LevelLock = Many(9, l => Make("Lock " + l, menu.levelSelection));
        Controls(out menu.controlImage, out menu.controlSprite);
        menu.loadingObj = Make("Loading", null, false);
        menu.Loadingstatus = Make("LoadingBar", menu.loadingObj).AddComponent<Image>();
        // The ad managers are built only in this scene; FacebookAdManager marks itself kept across
        // loads, and a second copy from a later menu load destroys itself.
        Make("AdmobManager").AddComponent<AdmobManager>().rewardId = "reward-video";
        Make("FacebookAdManager").AddComponent<FacebookAdManager>().interstitialId = "interstitial";
    }

    static void Game()
    {
        GameManager game = Make("GameManager").AddComponent<GameManager>();
        game.controller = Make("Controls");
        GUIManager gui = Make("GUIManager").AddComponent<GUIManager>();
        // The needle and the speed text sit under the controls object, so turning that object off
        // hides them too.
        gui.speedoMeterNeedle = Make("SpeedoMeterNeedle", game.controller).AddComponent<Image>();
        gui.speedText = Make("Speed", game.controller).AddComponent<Text>();
        Controls(out gui.controlImage, out gui.controlSprite);
        game.doorButton = Make("DoorButton", null, false);
        game.doorClose = Make("DoorCloseButton", null, false);
        game.levelCompleteMenu = Make("LevelCompleteMenu", null, false);
        game.scoreText = Make("Score", game.levelCompleteMenu).AddComponent<Text>();
        game.gameOverMenu = Make("GameOverMenu", null, false);
        game.minuteText = Make("Minutes").AddComponent<Text>();
        game.secondText = Make("Seconds").AddComponent<Text>();
        game.horn = Make("Horn").AddComponent<AudioSource>();
        // The level clock starts at 120 seconds.
        Make("TimeManager").AddComponent<TimeManager>().time = 120;
        // The MainCamera tag is what Camera.main searches for.
        GameObject camera = Make("Main Camera", null, true, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<VehicleCameraController>();
        game.bus = Many(3, Bus);
        game.lm = Many(9, Level);
    }

    // The road runs along x and the door is on the -z side; the path leads in past the Waypoint, to the back.
    static GameObject Bus(int number)
    {
        // All three buses start inactive with the Player tag, so FindWithTag returns whichever one
        // has been turned on.
        GameObject bus = Make("Bus " + number, null, false, "Player");
        bus.AddComponent<Rigidbody>();
        bus.AddComponent<Animator>();
        bus.AddComponent<VehicleController>();
        bus.AddComponent<PassengerActive>().passenger = Many(3, s => Make("Seat " + s, bus, false));
        for (int t = 1; t <= 4; t++)
        {
            // The tires carry the tags "1" to "4" and sit at (3, 1), (3, -1), (-3, 1) and (-3, -1)
            // from the bus; with radius 0.5 against a stop's 4, a tire counts as inside within 4.5
            // of the stop centre, as (103, 1) is at 3.2 from a stop at 100.
            Collide(Make("Tire " + t, bus, true, t.ToString(), t <= 2 ? 3 : -3, t % 2 == 1 ? 1 : -1), 0.5f, false);
        }
        // The path points are children in walking order: outside the door, the door step, then the
        // back.
        GameObject path = Make("Path", bus, true, "Respawn");
        Make("Outside door", path, true, "Untagged", 2, -3);
        Make("Door step", path, true, "Untagged", 2, 0);
        Make("Back", path, true, "Untagged", -3, 0);
        // The aisle trigger, radius 1, has the bus as its root, so it can touch passengers but
        // never the bus's own tires.
        Collide(Make("Waypoint", Make("Aisle", bus), true, "Waypoint"), 1, true);
        return bus;
    }

    static LevelManager Level(int number)
    {
        GameObject level = Make("Level " + number);
        LevelManager manager = level.AddComponent<LevelManager>();
        // The first stop is at x 100 and the second at 200; the route end at 300 has no collider
        // and starts off.
        manager.mainObject = Stop(level, 1, 100);
        manager.secondStop = new[] { Stop(level, 2, 200), Make("Route end", level, false, "Untagged", 300) };
        return manager;
    }

    // A stop on the road, its passengers waiting on the -z side, facing it.
    static GameObject Stop(GameObject level, int number, float x)
    {
        GameObject stop = Make("Stop " + number, level, false, "Untagged", x);
        stop.AddComponent<BusStop>();
        // The stop is a trigger of radius 4 and, like its passengers, has the level as its root,
        // so it meets bus colliders but not them.
        Collide(stop, 4, true);
        for (int p = 0; p < 3; p++)
        {
            // Passengers stand at x offsets -2, 0 and 2, 6 to the -z side of the stop; with radius
            // 0.3, the aisle trigger meets one within 1.3.
            GameObject passenger = Make("Passenger " + p, stop, true, "Untagged", 2 * p - 2, -6);
            EnemyScripts walker = passenger.AddComponent<EnemyScripts>();
            walker.player = passenger.AddComponent<Animator>();
            walker.passNo = p;
            Collide(passenger, 0.3f, false);
        }
        return stop;
    }
}
