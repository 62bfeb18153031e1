/*
 * Drives the game through a scripted host and checks menus, the shop, planet unlocking,
 * instructions, spawning, collisions, scoring, game over, revives, the radar, pausing and scene
 * changes. The constructor clears the engine, saved prefs, the store stub and the ad stub, then
 * starts the host, so every test begins from the same starting scene with no saved data. Helpers
 * send text commands through Host.Do and find objects by name in Engine.objects. Tests that need a
 * running level call Play, which marks the instructions as seen and loads Easy. GameOver then
 * flies aliens into the ship until its health is gone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this reset runs before every test. The host
    /// starts last, so the first scene reads empty prefs, payment off and ads that finish.
    /// </summary>
    public GameTests()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        UnityPurchasing.takesPayment = false;
        UnityPurchasing.prices.Clear();
        Advertisement.resultForTests = ShowResult.Finished;
        Host.Start();
    }

    /// <summary>
    /// A command passes only when Host.Do returns null. Any other result fails the test with that
    /// value.
    /// </summary>
    static void Do(string line) => Assert.Null(Host.Do(line));
    /// <summary>
    /// First throws when no object has the name, which fails the test. When names repeat, the
    /// earliest object in the list wins.
    /// </summary>
    static GameObject Obj(string name) => Engine.objects.First(g => g.name == name);
    static T Get<T>(string name) => Obj(name).GetComponent<T>();
    /// <summary>
    /// In Unity, GameObject.Find returns only active objects, so this checks visibility rather than
    /// existence.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;
    static string Txt(string name) => Get<Text>(name).text;
    /// <summary>
    /// Yields null instead of throwing when the image has no sprite.
    /// </summary>
    static string Art(string name) => Get<Image>(name).sprite?.name;
    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Places the prefab at z 0 with no rotation. The tests use points such as (0,8) and (6,0) as
    /// spawn sides and (20,20) as a spot off the field.
    /// </summary>
    static GameObject Spawn(string prefab, int x, int y) => Object.Instantiate((GameObject)Resources.Load(prefab), new Vector3(x, y, 0), Quaternion.identity);

    /// <summary>
    /// Steps two frames after the load request, so tests read the new scene only once it has run.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
        Host.Frame();
    }

    static void Play()
    {
        // 5 is the value the instructions test reads back after the tutorial is finished, so the
        // level starts without the instructions panel.
        PlayerPrefs.SetInt("InsControl", 5);
        Load("Easy");
    }

    static void Buy()
    {
        // With payment on, the store completes the purchase. Without it, the shop test shows the
        // flag staying at 0.
        UnityPurchasing.takesPayment = true;
        Do("click Shop");
        Do("click BuyNoAds");
    }

    static void GameOver()
    {
        // Each alien that reaches the ship takes a quarter of its health, so four hits take it
        // from 1 to 0. At 4 units a second from y 8, two seconds covers the flight.
        for (int i = 0; i < 4; i++) Spawn("Alien", 0, 8);
        Do("wait 2");
    }

    [Fact]
    public void SettingsKeepTheMusicChoiceAndPanelsOpenAndClose()
    {
        // Each tuple names an open button, the panel it shows and the button that hides it.
        foreach (var (open, panel, close) in new[] { ("Settings", "SettingsPanel", "CloseSettings"), ("Credits", "CreditsPanel", "CloseCredits"), ("Privacy", "PrivacyPanel", "ClosePrivacy") })
        {
            Do("click " + open);
            Assert.True(Shown(panel));
            Do("click " + close);
            Assert.False(Shown(panel));
        }
        Do("click Settings");
        Do("click Music");
        // MUSIC 1 means muted and pauses the listener. After a reload the toggle reads off, and a
        // second click stores 0 and unpauses.
        Assert.Equal(1, PlayerPrefs.GetInt("MUSIC"));
        Assert.True(AudioListener.pause);
        Load("MainMenu");
        Assert.False(Get<Toggle>("Music").isOn);
        Do("click Settings");
        Do("click Music");
        Assert.Equal(0, PlayerPrefs.GetInt("MUSIC"));
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void SignedInPlayersDoNotSeeTheLogin()
    {
        Assert.True(Shown("LBLogin"));
        // A stored success value of 2 counts as signed in once the menu reloads.
        PlayerPrefs.SetInt("success", 2);
        Load("MainMenu");
        Assert.False(Shown("LBLogin"));
    }

    [Fact]
    public void TheShopShowsThePriceAndTheStoreRefusesUnpaid()
    {
        // The price string is shown exactly as the store gives it.
        UnityPurchasing.prices["astro_bundle"] = "1,99 EUR";
        Do("click Shop");
        Assert.Equal("1,99 EUR", Txt("Price"));
        Do("click BuyNoAds");
        // An unpaid purchase leaves the flag at 0 but still disables the button.
        Assert.Equal(0, PlayerPrefs.GetInt("isPurchasedAdv"));
        Assert.False(Get<Button>("BuyNoAds").interactable);
        Load("MainMenu");
        Buy();
        // A paid purchase stores 321, and the button stays disabled after a reload.
        Assert.Equal(321, PlayerPrefs.GetInt("isPurchasedAdv"));
        Load("MainMenu");
        Assert.False(Get<Button>("BuyNoAds").interactable);
    }

    [Fact]
    public void LockedPlanetsSayWhatRemains()
    {
        // Easy needs 1500 of each, as the theory rows show. With 1200 and 100 saved, 300
        // astronauts and 1400 aliens remain, which the message reports.
        PlayerPrefs.SetInt("AstroTotal_Easy", 1200);
        PlayerPrefs.SetInt("AlienTotal_Easy", 100);
        Host.Frame();
        Assert.Equal("SCORE", Txt("lbSaturian_Score"));
        Assert.Equal("LOCKED", Txt("lbPyropus_Score"));
        Assert.Equal("LOCKED", Txt("lbGliese_Score"));
        Assert.StartsWith("You have to save 300 Astronauts and Kill 1400 Aliens in 'Planet - Saturien'", Txt("Information"));
        Do("click Info");
        Assert.True(Shown("InfoPopup"));
        Do("click InfoPopup");
        Assert.False(Shown("InfoPopup"));
    }

    [Theory]
    [InlineData(1499, 1500, 0, 0, false, false, false, "save 1 Astronauts and Kill 0 Aliens in 'Planet - Saturien'", "")]
    [InlineData(1500, 1500, 999, 1000, false, true, false, "save 1 Astronauts and Kill 0 Aliens in 'Planet - Pyropus'", "_2")]
    [InlineData(1500, 1500, 1000, 1000, false, true, true, "Congratulation", "_3")]
    [InlineData(0, 0, 0, 0, true, true, true, "Congratulation", "_3")]
    public void PlanetsUnlockByTotalsOrThePurchase(int astroEasy, int alienEasy, int astroMedium, int alienMedium, bool bought, bool pyropus, bool gliese, string message, string art)
    {
        PlayerPrefs.SetInt("AstroTotal_Easy", astroEasy);
        PlayerPrefs.SetInt("AlienTotal_Easy", alienEasy);
        PlayerPrefs.SetInt("AstroTotal_Medium", astroMedium);
        PlayerPrefs.SetInt("AlienTotal_Medium", alienMedium);
        if (bought) Buy();
        Host.Frame();
        Assert.Equal(pyropus, Get<Button>("Pyropus").interactable);
        Assert.Equal(gliese, Get<Button>("Gliese").interactable);
        Assert.Equal(pyropus ? "SCORE" : "LOCKED", Txt("lbPyropus_Score"));
        Assert.Contains(message, Txt("Information"));
        // The art suffix follows the highest open planet: none, "_2" or "_3".
        Assert.Equal("MainMenu_BGElement03" + art, Art("Planet"));
    }

    [Fact]
    public void PlanetsLoadAfterTheDelayAndHomeWorksWhileTimeStands()
    {
        Do("click Saturien");
        // The planet scene loads after a delay between 0.3 and 0.5 seconds.
        Do("wait 0.3");
        Assert.Equal("MainMenu", Scene);
        Do("wait 0.2");
        Assert.Equal("Easy", Scene);
        Do("click Pause");
        // Home still loads the menu while the pause has time stopped.
        Do("click Home");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void InstructionsShowOnTheFirstGameAndPageThrough()
    {
        Load("Easy");
        Assert.True(Shown("InsPanel"));
        Assert.True(AudioListener.pause);
        string[] pages = { "Btn_One", "Btn_Two", "Btn_Three", "Btn_Four" };
        for (int i = 0; i < 4; i++)
        {
            Do("click " + pages[i]);
            Assert.Equal("Page_" + (i + 1), Art("Page"));
            // The selected page button turns white and the other buttons go grey at 70.
            for (int j = 0; j < 4; j++) Assert.Equal(i == j ? Color.white : new Color32(70, 70, 70, 255), Get<Image>(pages[j]).color);
            // Play appears only on the fourth page.
            Assert.Equal(i == 3, Shown("Play"));
        }
        Do("click Play");
        Do("wait 0.5");
        Assert.False(Shown("InsPanel"));
        // Finishing the tutorial stores 5, so the next load of Easy skips the panel.
        Assert.Equal(5, PlayerPrefs.GetInt("InsControl"));
        Load("Easy");
        Assert.False(Shown("InsPanel"));
    }

    [Fact]
    public void ObjectsSpawnAfterTheCountdownAndFlyToTheMiddle()
    {
        // Gathers both spawned kinds, astronauts tagged Astros and aliens tagged Enims.
        static GameObject[] Spawned() => GameObject.FindGameObjectsWithTag("Astros").Concat(GameObject.FindGameObjectsWithTag("Enims")).ToArray();
        Play();
        // Nothing spawns before 5 seconds, and exactly one object exists by 5.1.
        Do("wait 4.9");
        Assert.Empty(Spawned());
        Do("wait 0.2");
        var spawned = Assert.Single(Spawned());
        Assert.Matches("^(Astronaut|Alien) From (North|South)?(East|West)?$", spawned.name);
        var p = spawned.transform.position;
        var v = spawned.GetComponent<Rigidbody2D>().velocity;
        // A negative dot product of position and velocity means the object moves toward the
        // origin.
        Assert.True(p.x * v.x + p.y * v.y < 0);
        Assert.True(spawned.GetComponent<Collider2D>().enabled);
    }

    [Theory]
    [InlineData(0, 8, "North", 0, -4, 180)]
    [InlineData(6, 8, "NorthEast", -3, -4, -217)]
    [InlineData(6, 0, "East", -4, 0, 90)]
    [InlineData(6, -8, "SouthEast", -3, 4, 37)]
    [InlineData(0, -8, "South", 0, 4, 0)]
    [InlineData(-6, -8, "SouthWest", 3, 4, -37)]
    [InlineData(-6, 0, "West", 4, 0, -90)]
    [InlineData(-6, 8, "NorthWest", 3, -4, -143)]
    public void EachSpawnPointLaunchesTowardTheMiddle(int x, int y, string side, int vx, int vy, int heading)
    {
        Play();
        foreach (var kind in new[] { "Astronaut", "Alien" })
        {
            var spawned = Spawn(kind, x, y);
            Host.Frame();
            Assert.Equal(kind + " From " + side, spawned.name);
            Assert.Equal(new Vector2(vx, vy), spawned.GetComponent<Rigidbody2D>().velocity);
            Assert.Equal(heading, spawned.transform.localEulerAngles.z);
            Assert.True(spawned.GetComponent<Collider2D>().enabled);
        }
    }

    [Fact]
    public void ADragTurnsTheShip()
    {
        Play();
        Do("drag 30 20");
        // Dragging 30 by 20 turns the ship to -5 degrees, compared to three decimal places.
        Assert.Equal(-5, Obj("SpaceShip").transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void TheShipTakesAstronautsInAndAliensHurtIt()
    {
        Play();
        Spawn("Astronaut", 0, 8);
        Do("wait 2");
        // One rescue raises the round count and the total to 1, saves the total and scores "CS:
        // 1".
        Assert.Equal("1", Txt("Astronauts"));
        Assert.Equal("1", Txt("AstronautsTotal"));
        Assert.Equal(1, PlayerPrefs.GetInt("AstroTotal_Easy"));
        Assert.Equal("CS: 1", Txt("Score"));
        Spawn("Alien", 0, 8);
        Do("wait 2");
        Assert.Equal(0.75f, Get<Image>("Health").fillAmount);
    }

    [Fact]
    public void AliensSmashOnTheEdgeAndAstronautsDieThere()
    {
        Play();
        // An alien that reaches the edge counts as a kill. An astronaut lost there costs a quarter
        // of trust and leaves health untouched.
        Spawn("Alien", 0, -8);
        Spawn("Astronaut", 6, 0);
        Do("wait 2");
        Assert.Equal("1", Txt("Aliens"));
        Assert.Equal("1", Txt("AliensTotal"));
        Assert.Equal(1, PlayerPrefs.GetInt("AlienTotal_Easy"));
        Assert.Equal(0.75f, Get<Image>("Trust").fillAmount);
        Assert.Equal(1, Get<Image>("Health").fillAmount);
    }

    [Fact]
    public void ANewHighScoreShowsInTheHudAndThePauseMenu()
    {
        PlayerPrefs.SetInt("HighScore_Easy", 1);
        Play();
        Assert.Equal("HS: 1", Txt("HighScore"));
        Assert.Equal("1", Txt("Txt_HG_Score"));
        Spawn("Astronaut", 0, 8);
        Spawn("Astronaut", 0, 8);
        Do("wait 2");
        // Two rescues beat the saved high score of 1, so the score, the HUD and the pause menu all
        // read 2.
        Assert.Equal(2, PlayerPrefs.GetInt("HighScore_Easy"));
        Assert.Equal("HS: 2", Txt("HighScore"));
        Assert.Equal("2", Txt("Txt_HG_Score"));
        Assert.Equal("NEW High Score :  ", Txt("Txt_ScoreText"));
    }

    [Fact]
    public void GameOverStopsTimeAndShowsTheFigures()
    {
        Play();
        // The stray at (20,20) is off the field and is destroyed by the game over.
        var stray = Spawn("Astronaut", 20, 20);
        Spawn("Astronaut", 0, 8);
        GameOver();
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("PauseMenu"));
        Assert.Equal("PopupTitle_GameEnd", Art("Title"));
        Assert.False(Get<Button>("Resume").interactable);
        Assert.Equal("1", Txt("Txt_CU_Astro"));
        Assert.Equal("1", Txt("Txt_Total_Astro"));
        Assert.Equal("0%", Txt("Tst_CU_SSHealth"));
        Assert.Equal("100%", Txt("Txt_CU_TL"));
        Assert.True(stray == null);
    }

    [Fact]
    public void AnAdRevivesUpToTheLimit()
    {
        Play();
        GameOver();
        // A failed ad shows the no-internet title and does not revive.
        Advertisement.resultForTests = ShowResult.Failed;
        Do("click WatchAd");
        Assert.Equal("GameEnd_TitleNoInternet", Art("AdTitle"));
        Advertisement.resultForTests = ShowResult.Finished;
        for (int revive = 0; revive < 2; revive++)
        {
            Do("click WatchAd");
            Assert.Equal(1, Get<Image>("Health").fillAmount);
            Assert.False(Shown("PauseMenu"));
            // A revive restores health and runs at 0.1 speed for about 4 seconds before normal
            // time returns.
            Assert.Equal(0.1f, Time.timeScale);
            Do("wait 4.1");
            Assert.Equal(1, Time.timeScale);
            GameOver();
        }
        // After two revives the ad button is disabled and shows the max-level art.
        Assert.False(Get<Button>("WatchAd").interactable);
        Assert.Equal("GameEnd_MaxLevel", Art("AdTitle"));
    }

    [Fact]
    public void FourAdPressesWithNoAdShownSayThereIsNoInternet()
    {
        Play();
        GameOver();
        Advertisement.resultForTests = ShowResult.Skipped;
        // Three skipped ads show the wait title, and the fourth switches to no internet.
        for (int i = 0; i < 3; i++) Do("click WatchAd");
        Assert.Equal("GameEnd_Wait", Art("AdTitle"));
        Do("click WatchAd");
        Assert.Equal("GameEnd_TitleNoInternet", Art("AdTitle"));
    }

    [Fact]
    public void ClosingTheRevivePanelKeepsBothOptionsHidden()
    {
        Play();
        GameOver();
        Do("click CloseRevive");
        // After the revive panel closes and a second passes, neither revive option shows.
        Do("wait 1");
        Assert.True(Shown("PauseMenu"));
        Assert.False(Shown("AdRevive"));
        Assert.False(Shown("NoAdsRevive"));
    }

    [Fact]
    public void BuyersReviveWithoutAds()
    {
        Buy();
        Play();
        GameOver();
        // Buyers see only the revive that needs no ad. It refills health and trust and has the
        // same limit of two.
        Assert.True(Shown("NoAdsRevive"));
        Assert.False(Shown("AdRevive"));
        for (int revive = 0; revive < 2; revive++)
        {
            Do("click Revive");
            Assert.Equal(1, Get<Image>("Health").fillAmount);
            Assert.Equal(1, Get<Image>("Trust").fillAmount);
            Do("wait 4.1");
            GameOver();
        }
        Assert.False(Get<Button>("Revive").interactable);
        Assert.Equal("GameEnd_MaxLevel", Art("RetryTitle"));
    }

    [Fact]
    public void GoingToTheBackgroundAfterANoAdsReviveOffersNoRevive()
    {
        Buy();
        Play();
        GameOver();
        Do("click Revive");
        Do("wait 4.1");
        // Going to the background after a revive shows the pause menu with no revive offer.
        Do("background");
        Assert.True(Shown("PauseMenu"));
        Assert.False(Shown("NoAdsRevive"));
    }

    [Fact]
    public void TheRadarLightsIncomingSidesForBuyersOnly()
    {
        Play();
        Spawn("Astronaut", 0, 8);
        Do("wait 0.1");
        // For non-buyers the radar stays white. For buyers an incoming astronaut lights its side
        // green and an alien lights it red, both at alpha 150.
        Assert.Equal(Color.white, Get<Image>("Radar_N").color);
        Load("MainMenu");
        Buy();
        Play();
        Spawn("Astronaut", 0, 8);
        Do("wait 0.1");
        Assert.Equal(new Color32(134, 255, 12, 150), Get<Image>("Radar_N").color);
        Spawn("Alien", 6, 0);
        Do("wait 0.1");
        Assert.Equal(new Color32(255, 76, 76, 150), Get<Image>("Radar_E").color);
    }

    [Fact]
    public void PauseStopsTheGameAndResumeOrRestartGoOn()
    {
        Play();
        var stray = Spawn("Astronaut", 20, 20);
        // The drag turns the ship, so the rotation check after Restart shows that Restart resets
        // it.
        Do("drag 100 0");
        Do("click Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("PopupTitle_Pause", Art("Title"));
        Assert.True(stray == null);
        Do("click Resume");
        // Resume hides the ship and runs at 0.1 speed for about 4 seconds, then both return to
        // normal.
        Assert.Equal(0.1f, Time.timeScale);
        Assert.False(Shown("SpaceShip"));
        Do("wait 4.1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("SpaceShip"));
        Do("click Pause");
        Do("click Restart");
        Host.Frame();
        Assert.Equal(0, Obj("SpaceShip").transform.localEulerAngles.z);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void OneMusicObjectStaysAcrossScenes()
    {
        Load("Easy");
        // Exactly one DontDestroy object exists after each load, in either direction.
        Assert.Single(Engine.objects, g => g.GetComponent<DontDestroy>() != null);
        Load("MainMenu");
        Assert.Single(Engine.objects, g => g.GetComponent<DontDestroy>() != null);
    }

    [Fact]
    public void ANewSceneStartsWithTimeRunning()
    {
        // Time is stopped first, so the assert shows that loading a scene restarts it.
        Time.timeScale = 0;
        Load("MainMenu");
        Assert.Equal(1, Time.timeScale);
    }
}
