/*
 * Drives the example through typed commands and then checks scene objects, saved preferences and
 * logged lines. The constructor points Console output at a StringWriter before Program.Start
 * resets the engine, so every Debug.Log line of one test, including the ad stubs' messages, can be
 * counted with Count. Engine, PlayerPrefs, Time and Console are all static, so the assembly
 * attribute runs the tests one at a time, and each test gets a new instance and therefore a fresh
 * start. Helpers such as Career and OpenDoorAtFirstStop chain commands that each step the engine,
 * so every wait is counted in 0.02-second frames.
 */
using System;
using System.IO;
using System.Linq;
using EVP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/JOBS.md, then the branches they rest on, each from a fresh start of the example.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Collects everything logged during one test, because Debug.Log writes to Console.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        Console.SetOut(output);
        Program.Start();
    }

    /// <summary>
    /// Each use reads the static Instance again, so these follow whatever instance is current after
    /// a scene reload.
    /// </summary>
    static MainMenuManager Menu => MainMenuManager.Instance;

    static GameManager Game => GameManager.Instance;

    static GameObject[] Seats => Game.bus[0].GetComponent<PassengerActive>().passenger;

    static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Command(line);
        }
    }

    static int Pref(string key) => PlayerPrefs.GetInt(key);

    static string Sprites(Image[] images) => string.Join(",", images.Select(i => i.sprite.name));

    /// <summary>
    /// Half a second, or 25 frames, is the time allowed for the level to load after LevelSelection.
    /// </summary>
    static void Career(int level) => Do("Career", "Play", "LevelSelection " + level, "wait 0.5");

    /// <summary>
    /// "drive 100" puts the bus at the first stop, standing still, and the 5 frames of "wait 0.1"
    /// let the game react before the door is opened.
    /// </summary>
    static void OpenDoorAtFirstStop() => Do("Career", "Play", "LevelSelection 0", "wait 0.5", "drive 100", "wait 0.1", "DoorOpen");

    /// <summary>
    /// Counts occurrences of text in everything logged so far: splitting around three matches gives
    /// four pieces, so the result is 3.
    /// </summary>
    int Count(string text) => output.ToString().Split(text).Length - 1;

    [Fact]
    public void MenuOpensAsSaved()
    {
        PlayerPrefs.SetInt("Coin", 500);
        PlayerPrefs.SetInt("Bus", 2);
        PlayerPrefs.SetInt("LevelNo", 2);
        PlayerPrefs.SetInt("Sound", 1);
        PlayerPrefs.SetInt("Control", 1);
        // The saved values are set first, and the menu is rebuilt at the next frame, so it opens
        // from them.
        SceneManager.LoadScene(0);
        Do("wait 0.02");
        Assert.Equal("500", Menu.scoreText.text);
        Assert.True(Pref("Bus0") == 1 && Menu.bus[2].activeSelf && !Menu.bus[0].activeSelf);
        // With LevelNo 2, levels 0 to 2 are expected open, and the fourth button hidden behind its
        // lock.
        Assert.Equal(new[] { true, true, true, false }, Menu.LevelButton.Take(4).Select(b => b.activeSelf));
        Assert.True(Menu.LevelLock[3].activeSelf && !Menu.LevelLock[2].activeSelf);
        Assert.True(Menu.SoundOffBtn.activeSelf && !Menu.SoundOnBtn.activeSelf && AudioListener.pause);
        // Control 1 picks Tilt, so only Tilt's image is expected to show its "on" sprite.
        Assert.Equal("Arrow off,Tilt on,Steering off", Sprites(Menu.controlImage));
    }

    [Fact]
    public void BrowsingWrapsAndPricesOnlyUnownedBuses()
    {
        // Going back from bus 0 wraps to bus 2, which is not owned and is priced at 6000 from the
        // menu's price list.
        Do("PreviousBus");
        Assert.True(Menu.bus[2].activeSelf && !Menu.bus[0].activeSelf && Menu.buyButton.activeSelf);
        Assert.Equal("6000", Menu.buyButton.transform.GetChild(0).GetComponent<Text>().text);
        Do("NextBus");
        Assert.True(Menu.bus[0].activeSelf && !Menu.bus[2].activeSelf && !Menu.buyButton.activeSelf);
    }

    [Fact]
    public void BuyingTakesTheCoinsOrOpensMoreCash()
    {
        PlayerPrefs.SetInt("Coin", 5000);
        Do("NextBus", "Buy");
        // Bus 1 costs 3000, so 5000 coins fall to 2000.
        Assert.True(Pref("Coin") == 2000 && Menu.scoreText.text == "2000" && Pref("Bus1") == 1 && !Menu.buyButton.activeSelf);
        Do("NextBus", "Buy");
        // 2000 coins do not cover bus 2's price of 6000, so nothing is bought or spent.
        Assert.True(Menu.MoreCash.activeSelf && Pref("Bus2") == 0 && Pref("Coin") == 2000);
    }

    [Fact]
    public void FreeRidePlayLoadsTheGameWithNoLevelObjects()
    {
        Do("FreeRide");
        Assert.True(Pref("Mode") == 1 && Menu.Busselection.activeSelf);
        Do("Play");
        // Count matches the capital "Interstitial" that starts the ad stub's line, once per shown
        // ad; the placement id is lower case and does not add a match.
        Assert.True(Menu.loadingObj.activeSelf && Count("Interstitial") == 1);
        Do("wait 0.5");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.All(Game.lm, l => Assert.False(l.mainObject.activeSelf));
    }

    [Fact]
    public void CareerPlayOpensLevelSelectionButAnUnownedBusOpensMoreCash()
    {
        PlayerPrefs.SetInt("Bus1", 1);
        // Bus 1 is owned but bus 2 is not, so Play on bus 2 is refused.
        Do("Career", "NextBus", "NextBus", "Play");
        Assert.True(Menu.MoreCash.activeSelf && !Menu.levelSelection.activeSelf);
        Do("PreviousBus", "Play");
        Assert.True(Pref("Mode") == 0 && Pref("Bus") == 1 && Count("Interstitial") == 1);
        Assert.True(Menu.levelSelection.activeSelf && !Menu.Busselection.activeSelf);
    }

    [Fact]
    public void LevelSelectionLoadsThatLevelBehindTheLoadingBar()
    {
        // Five frames after choosing level 2 the loading bar should be part filled, and ten frames
        // later the level should be running.
        Do("Career", "Play", "LevelSelection 2", "wait 0.1");
        Assert.Equal(2, Pref("Level"));
        Assert.InRange(Menu.Loadingstatus.fillAmount, 0.1f, 0.89f);
        Do("wait 0.2");
        Assert.Equal(2, Game.LevelNo);
    }

    [Fact]
    public void SoundIsSavedAndTheNextMenuShowsIt()
    {
        Do("SoundOff");
        Assert.True(Pref("Sound") == 1 && AudioListener.pause);
        SceneManager.LoadScene(0);
        Do("wait 0.02");
        Assert.True(Menu.SoundOffBtn.activeSelf && !Menu.SoundOnBtn.activeSelf);
        Do("SoundOn");
        Assert.True(Pref("Sound") == 0 && !AudioListener.pause);
    }

    [Fact]
    public void ControlsAreSavedAndSwapTheImagesInMenuAndGame()
    {
        Do("SteeringBtn");
        // The saved control number for Steering is 2.
        Assert.Equal("2 Arrow off,Tilt off,Steering on", Pref("Control") + " " + Sprites(Menu.controlImage));
        Do("FreeRide", "Play", "wait 0.5");
        Assert.Equal("Arrow off,Tilt off,Steering on", Sprites(GUIManager.Instance.controlImage));
        Do("TiltBtn");
        Assert.Equal("1 Arrow off,Tilt on,Steering off", Pref("Control") + " " + Sprites(GUIManager.Instance.controlImage));
    }

    [Fact]
    public void RewardVideoAddsCoinsAndRequestsTheNextButNotOffline()
    {
        // The ad managers start offline, so nothing is requested before the player taps.
        UnityEngine.Object.Destroy(AdmobManager.Instance.gameObject);
        // A destroyed object compares equal to null, so FacebookAdManager's Instance == null check
        // passes for the copy the reloaded menu builds, and the new managers start offline.
        UnityEngine.Object.Destroy(FacebookAdManager.Instance.gameObject);
        // A new video object starts unloaded, so nothing is left over from the start.
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance = new GoogleMobileAds.Api.RewardBasedVideoAd();
        Application.internetReachability = NetworkReachability.NotReachable;
        SceneManager.LoadScene(0);
        // Offline and with 0 coins, buying bus 1 opens MoreCash, and RewardVideo then has no video
        // to show.
        Do("wait 0.02", "NextBus", "Buy", "RewardVideo", "wait 1");
        Assert.Equal(0, Count("Rewarded video shown"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Back online, one rewarded video is expected to add 3000 coins and close MoreCash, and
        // another video is expected to be loaded after it.
        Do("RewardVideo", "wait 0.2");
        Assert.True(Pref("Coin") == 3000 && Menu.scoreText.text == "3000" && !Menu.MoreCash.activeSelf);
        Assert.Equal(1, Count("Rewarded video shown"));
        Assert.True(GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded());
        Do("PreviousBus", "Career", "Play", "Play");
        // Only one interstitial is shown over these presses: after its offline start
        // FacebookAdManager has no ad, so its first ShowInterstitial only loads one.
        Assert.Equal(1, Count("Interstitial"));
    }

    [Fact]
    public void MoreGamesOpensTheStoreAndQuitEndsTheProgram()
    {
        Console.SetIn(new StringReader("Games\nQuitApp\nshow\n"));
        // QuitApp stops Main's loop before it reads "show", so the scene line is never logged.
        Program.Main();
        Assert.Contains("Opening https://play.google.com/store", output.ToString());
        Assert.DoesNotContain("Scene MainMenu", output.ToString());
    }

    [Fact]
    public void CareerLevelStartsWithTheSavedBusItsObjectsAndTheTimer()
    {
        PlayerPrefs.SetInt("Bus1", 1);
        // "wait 1.5" is 75 frames, and "1:58" needs between 1 and 2 of the 120 seconds counted:
        // 118 whole seconds show as 1 minute and "58".
        Do("Career", "NextBus", "Play", "LevelSelection 3", "wait 1.5");
        Assert.True(Game.bus[1].activeSelf && !Game.bus[0].activeSelf);
        Assert.Same(Game.bus[1], GameObject.FindWithTag("Player"));
        Assert.True(Game.lm[3].mainObject.activeSelf && !Game.lm[0].mainObject.activeSelf);
        Assert.Equal("1:58", Game.minuteText.text + ":" + Game.secondText.text);
    }

    [Fact]
    public void DoorButtonShowsOnceForAStoppedBusWithAllTiresInTheStop()
    {
        Career(0);
        // A bus moving at 5 has not stopped, so no door button appears.
        Do("drive 100 5", "wait 0.1");
        Assert.False(Game.doorButton.activeSelf);
        Do("drive 100", "wait 0.1");
        Assert.True(Game.doorButton.activeSelf);
        // A button hidden by hand stays hidden while the bus keeps standing there, because it is
        // offered once per arrival.
        Game.doorButton.SetActive(false);
        Do("wait 0.1");
        Assert.False(Game.doorButton.activeSelf);
        // At x 103 the front tires sit at x 106, about 6.1 from the stop centre and beyond the 4.5
        // that counts as inside, so the button stays off; driving back to 100 brings it back.
        Do("drive 100", "drive 103", "wait 0.1");
        Assert.False(Game.doorButton.activeSelf);
        Do("drive 100", "wait 0.1");
        Assert.True(Game.doorButton.activeSelf);
    }

    [Fact]
    public void OpeningTheDoorBoardsTheStopsPassengers()
    {
        OpenDoorAtFirstStop();
        Assert.Equal(VehicleCameraController.Mode.MouseOrbit, Camera.main.GetComponent<VehicleCameraController>().mode);
        Assert.False(Game.controller.activeSelf || Game.doorButton.activeSelf);
        Assert.False(Game.lm[0].mainObject.GetComponent<Collider>().enabled);
        // The door-close button waits until boarding is done, and six seconds in all are enough to
        // fill every seat.
        Do("wait 1");
        Assert.False(Game.doorClose.activeSelf);
        Do("wait 5");
        Assert.All(Seats, seat => Assert.True(seat.activeSelf));
        Assert.True(Game.doorClose.activeSelf);
    }

    [Fact]
    public void ClosingTheDoorTurnsOnTheNextStopAndHidesThePassengersLater()
    {
        OpenDoorAtFirstStop();
        Do("wait 6", "DoorClose");
        Assert.Equal(VehicleCameraController.Mode.SmoothFollow, Camera.main.GetComponent<VehicleCameraController>().mode);
        Assert.True(Game.controller.activeSelf && Game.lm[0].secondStop[0].activeSelf && !Game.doorClose.activeSelf);
        Assert.False(Game.Tire1Enter || Game.Tire2Enter || Game.Tire3Enter || Game.Tire4Enter);
        // After the door closes the passengers stay seated for a while; these waits place their
        // hiding between 9.5 and 10 seconds later.
        Do("wait 9.5");
        Assert.All(Seats, seat => Assert.True(seat.activeSelf));
        Do("wait 0.5");
        Assert.All(Seats, seat => Assert.False(seat.activeSelf));
    }

    [Fact]
    public void LevelCompleteScoresTheWholeSecondsLeftOnce()
    {
        Career(0);
        // 42.7 seconds left counts as 42 whole seconds, worth 4200 coins; the second press is
        // expected to score nothing more.
        TimeManager.Instance.time = 42.7f;
        Do("LevelComplete", "LevelComplete");
        Assert.True(Game.scoreText.text == "4200" && Pref("Coin") == 4200 && Pref("LevelNo") == 1);
        // Two interstitials are expected: one from the menu's Play and one at level complete.
        Assert.True(Game.levelCompleteMenu.activeSelf && Count("Interstitial") == 2);
    }

    [Fact]
    public void ReplayingAnEarlierLevelKeepsTheUnlockedLevels()
    {
        PlayerPrefs.SetInt("LevelNo", 5);
        Career(2);
        Do("LevelComplete");
        // Completing level 2 must not lower LevelNo from 5.
        Assert.Equal(5, Pref("LevelNo"));
    }

    [Fact]
    public void RunningOutOfTimeEndsTheGameOnceAndHoldsTheBus()
    {
        Career(0);
        TimeManager.Instance.time = 0.5f;
        // The bus is moving at 10 when the 0.5 seconds run out, and after game over it is expected
        // to stay where it stood.
        Do("drive 50 10", "wait 1");
        Assert.True(Game.gameOverMenu.activeSelf);
        Vector3 stand = Game.bus[0].transform.position;
        Do("GameOver", "wait 1");
        Assert.Equal(stand, Game.bus[0].transform.position);
        Assert.Equal(2, Count("Interstitial"));
    }

    [Fact]
    public void PauseStopsTheTimerAndHidesTheControlsUntilResume()
    {
        Career(0);
        Do("Pause");
        // The timer falls only by Time.deltaTime, the frame step times the time scale, so two
        // paused seconds are expected to leave it unchanged.
        float left = TimeManager.Instance.time;
        Do("wait 2");
        Assert.True(TimeManager.Instance.time == left && !Game.controller.activeSelf);
        Do("Resume", "wait 1");
        // 50 resumed frames take 1 second off the timer, hence the 0.9 margin.
        Assert.True(TimeManager.Instance.time < left - 0.9f && Game.controller.activeSelf);
    }

    [Fact]
    public void NextStaysAtLevel8AndRestartAndHomeLoadTheirScenesKeepingOneAdmobManager()
    {
        AdmobManager first = AdmobManager.Instance;
        Career(7);
        // From level 7, Next goes to level 8; a second Next stays at 8 but still loads a new game
        // scene.
        Do("Next", "wait 0.1");
        GameManager before = Game;
        Do("Next", "wait 0.1");
        Assert.True(Game.LevelNo == 8 && Game != before);
        before = Game;
        Do("Restart", "wait 0.1");
        Assert.True(Game.LevelNo == 8 && Game != before && SceneManager.GetActiveScene().buildIndex == 1);
        Do("Home", "wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Same(first, AdmobManager.Instance);
        // The AdmobManager kept from the start survives every load, and only one exists
        // afterwards.
        Assert.Single(Engine.objects, g => g.GetComponent<AdmobManager>() != null);
    }

    [Fact]
    public void HornPlaysUnlessAlreadyPlaying()
    {
        Career(0);
        // The horn clip lasts 1 unscaled second, so the second press, one frame later, finds it
        // still playing; after "wait 1" the clock is 1.02 seconds past the first play, so the
        // third press plays again.
        Do("Horn", "Horn");
        Assert.Equal(1, Count("Horn plays"));
        Do("wait 1", "Horn");
        Assert.Equal(2, Count("Horn plays"));
    }
}
