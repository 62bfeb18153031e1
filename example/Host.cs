// The example host: it does Unity's part for the game's scripts, on the engine stand-in in stubs/. It builds the
// scenes and the two prefabs in code, runs the frames at a fixed step, reports contacts (there is no physics
// engine), and takes a player's typed lines. The art and sounds in Resources/ are blank placeholders.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Every Frame advances the engine by this fixed step, so "wait 1" runs 60 frames, each of
    /// about 0.0167 seconds before Time.timeScale is applied.
    /// </summary>
    public const float FrameTime = 1 / 60f;
    /// <summary>
    /// Set by Planet each time a level is built, and read by Do and Contacts. After a scene change
    /// the old objects are destroyed and, through the stub's equality, compare equal to null, which
    /// is what the null checks on touch test.
    /// </summary>
    static GameObject touch, ship, edge;
    /// <summary>
    /// Launched objects already reported to the radar. HashSet.Add returns false for one seen
    /// before, so each gets a single OnTriggerEnter2D however many frames it stays.
    /// </summary>
    static readonly System.Collections.Generic.HashSet<GameObject> radarSeen = new();

    public static void Main()
    {
        // Loads the saved prefs before any scene is built, so values stored by an earlier run are
        // there when the scripts first read them. Save at the end writes them back to the same
        // file.
        PlayerPrefs.UseFile(Path.Combine(AppContext.BaseDirectory, "prefs.txt"));
        Start();
        Console.WriteLine(Show());
        // Stops at the end of input or at a line that reads quit once trimmed. Any other line goes
        // to Do, and only a non-null answer is printed.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            if (Do(line) is string answer) Console.WriteLine(answer);
        PlayerPrefs.Save();
    }

    /// Registers the scenes and the prefabs, and loads and starts the main menu.
    public static void Start()
    {
        // Scenes are registered as builder actions that Engine.Step runs when a load is asked for.
        // The three levels differ only in the speed and spawn time passed to Planet.
        SceneManager.Add("MainMenu", MainMenu);
        SceneManager.Add("Easy", () => Planet("Easy", 2, 1.5f));
        SceneManager.Add("Medium", () => Planet("Medium", 2.5f, 1.2f));
        SceneManager.Add("Hard", () => Planet("Hard", 3, 1));
        // Resources.Add takes each prefab out of Engine.objects, so it belongs to no scene, is not
        // killed at a scene change and is not found by lookups. The shooter gets these same names.
        Resources.Add("Astronaut", Prefab("Astronaut", "Astros"));
        Resources.Add("Alien", Prefab("Alien", "Enims"));
        // LoadScene only records the scene. The first Frame builds it at the end of its step, and
        // its scripts get Awake as they are added. The second Frame runs their Start and first
        // Update, so the menu is ready before Show.
        SceneManager.LoadScene("MainMenu");
        Frame();
        Frame();
    }

    public static void Frame()
    {
        // Contacts run after the step, so they see this frame's positions, and the messages they
        // send are handled before the next step.
        Engine.Step(FrameTime);
        Contacts();
    }

    /// Does one typed line; answers what the player should read, or null.
    public static string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the command is parsed with the invariant culture, and a non-number
        // becomes NaN. Numbers then asks for exactly that many words, all numeric. So "drag 10 -5"
        // gives n = [10, -5], while "drag 10 x" or a bare "wait" falls to the default answer.
        var n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
        bool Numbers(int count) => n.Length == count && !n.Any(float.IsNaN);
        switch (words.FirstOrDefault())
        {
            case "click" when words.Length > 1:
                return Click(string.Join(" ", words.Skip(1)));
            case "drag" when Numbers(2):
                // This is the same enabled flag that Contacts reads as the radar being on, so
                // dragging is refused while it is off or before any level exists.
                if (touch == null || !touch.GetComponent<BoxCollider2D>().enabled) return "nothing to drag now";
                // Press, move and release are spread over one frame, so the touch area's scripts
                // get an Update between OnMouseDown and OnMouseUp with the mouse already moved.
                // mousePosition is never reset, so each drag starts where the last one ended.
                Engine.Send(touch, "OnMouseDown");
                Input.mousePosition += new Vector3(n[0], n[1], 0);
                Frame();
                Engine.Send(touch, "OnMouseUp");
                return null;
            case "wait" when Numbers(1):
                // Seconds are rounded to whole frames: 0.5 gives 30 frames, 0.01 gives one (0.6
                // rounds up), and zero or a negative time gives none.
                for (int i = 0; i < Math.Round(n[0] / FrameTime); i++) Frame();
                return null;
            case "background":
                // The list is copied first, so scripts that make or destroy objects while handling
                // the message don't disturb the loop.
                foreach (var g in Engine.objects.Where(g => g.activeInHierarchy).ToList()) Engine.Send(g, "OnApplicationPause", true);
                Frame();
                return null;
            case "show":
                return Show();
            default:
                // Reached both by an unknown word and by a known one with the wrong arguments.
                return "unknown command: " + line + " (click NAME, drag DX DY, wait SECONDS, background, show, quit)";
        }
    }

    static string Click(string name)
    {
        // Only active objects count, so a button inside a closed panel can't be clicked. Where
        // names repeat, the earliest made wins.
        var target = Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && (g.GetComponent<Button>() is not null || g.GetComponent<Toggle>() is not null));
        if (target == null) return "no button " + name + " here";
        // A toggle is checked first and flipped, which fires its onValueChanged listeners. A
        // button runs onClick only while interactable.
        if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = !toggle.isOn;
        else if (target.GetComponent<Button>().interactable) target.GetComponent<Button>().onClick.Invoke();
        else return name + " can't be clicked now";
        // The frame lets the scripts react, and a scene change the click asks for is built at the
        // end of it.
        Frame();
        return null;
    }

    static string Show()
    {
        var screen = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        // Objects are listed in the order they were made. One object can give several lines, such
        // as a planet button that has both a Button and an Image.
        foreach (var g in Engine.objects.Where(g => g.activeInHierarchy))
        {
            if (g.GetComponent<Text>() is Text text) screen.AppendLine($"{g.name}: {text.text}");
            if (g.GetComponent<Button>() is Button button) screen.AppendLine($"[{g.name}]" + (button.interactable ? "" : " (can't click)"));
            if (g.GetComponent<Toggle>() is Toggle toggle) screen.AppendLine($"[{g.name}] " + (toggle.isOn ? "on" : "off"));
            if (g.GetComponent<Image>() is Image image)
            {
                var c = image.color;
                // Colour is shown only when it isn't white, as 0 to 255 channels, so opaque red
                // gives "colour 255,0,0,255". A fill below 1 becomes a percentage, 0.25 giving
                // "filled 25%".
                screen.AppendLine($"{g.name}: {image.sprite?.name}" + (c == Color.white ? "" : $" colour {c.r * 255:0},{c.g * 255:0},{c.b * 255:0},{c.a * 255:0}")
                    + (image.fillAmount < 1 ? $" filled {image.fillAmount * 100:0}%" : ""));
            }
        }
        // Outside a level the old ship compares equal to null, so this line appears only during
        // one. An angle of 12.34 shows as 12.3, and 90 as 90.
        if (ship != null) screen.AppendLine($"ship turned {ship.transform.localEulerAngles.z:0.#} degrees");
        return screen.ToString().TrimEnd();
    }

    /// Reports each launched object once to the radar (the touch area's trigger) while that is on, and, within a
    /// unit of the ship, to the ship when it comes within 30 degrees of the way the ship faces, else to its edge.
    static void Contacts()
    {
        if (touch == null) return;
        bool radarOn = touch.GetComponent<BoxCollider2D>().enabled;
        double turn = ship.transform.localEulerAngles.z * Math.PI / 180;
        // Only launched objects with an enabled collider take part; prefab copies start disabled,
        // so a copy counts once a script enables its collider. The list is copied because the
        // messages sent below may destroy or make objects.
        foreach (var g in Engine.objects.Where(g => g.tag is "Astros" or "Enims" && g.activeInHierarchy && g.GetComponent<Collider2D>().enabled).ToList())
        {
            var collider = g.GetComponent<Collider2D>();
            // An object that passes while the radar is off is reported the next frame it is on, if
            // it is still there.
            if (radarOn && radarSeen.Add(g)) Engine.Send(touch, "OnTriggerEnter2D", collider);
            var p = g.transform.position - ship.transform.position;
            double distance = Math.Sqrt(p.x * p.x + p.y * p.y);
            // Distance is taken in the x-y plane only. Objects more than a unit away, or any
            // object while the ship is inactive, get no ship or edge message.
            if (!ship.activeInHierarchy || distance > 1) continue;
            // For a turn θ the ship faces (-sin θ, cos θ), straight up at zero, and this dot
            // product reaches cos 30° times the distance only within 30 degrees of that. At θ = 0,
            // p = (0, 0.5) gives 0.5 ≥ 0.433 and goes to the ship; p = (0.5, 0) gives 0 and goes
            // to the edge. Unlike the radar, these repeat every frame the object stays within
            // range.
            if (-Math.Sin(turn) * p.x + Math.Cos(turn) * p.y >= Math.Cos(Math.PI / 6) * distance) Engine.Send(ship, "OnTriggerEnter2D", collider);
            else Engine.Send(edge, "OnCollisionEnter2D", new Collision2D(g));
        }
    }

    /// <summary>
    /// An inactive object also hides its children, since activeInHierarchy climbs the parents.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();

    static Button Btn(string name, Transform parent, Action click, bool active = true)
    {
        var button = Add<Button>(name, parent, active);
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// The toggle is stored on the manager before the listener is added, and the listener reads
    /// manager.bgMusic when it fires. It fires only when isOn actually changes.
    /// </summary>
    static void MusicToggle(UIManager manager, Transform parent)
    {
        manager.bgMusic = Add<Toggle>("Music", parent);
        manager.bgMusic.onValueChanged.AddListener(_ => manager.SoundToggle(manager.bgMusic));
    }

    static void MainMenu()
    {
        Make("Reset").AddComponent<Reset>();
        var music = Make("BackgroundMusic");
        music.AddComponent<AudioSource>().Play();
        music.AddComponent<DontDestroy>();
        var managers = Make("Managers");
        var ui = managers.AddComponent<UIManager>();
        var shopping = managers.AddComponent<IAPManager>();
        var planets = managers.AddComponent<ComplexityManager>();
        var canvas = Make("Canvas").transform;
        var clickSound = canvas.gameObject.AddComponent<AudioSource>();
        // Each menu button plays the click sound through the UI manager before its own action, and
        // sits on the Canvas unless given another parent.
        Button B(string name, Action click, Transform parent = null, bool active = true) =>
            Btn(name, parent ?? canvas, () => { ui.SoundPlay(clickSound); click(); }, active);
        // Panels start inactive, which hides the buttons made inside them until a script turns the
        // panel on.
        Transform Panel(string name) => Make(name, canvas, false).transform;
        Button PlanetButton(string name, string scene)
        {
            var button = B(name, () => ui.loadScene(scene));
            button.gameObject.AddComponent<Image>();
            Add<Image>(name + "_Planet", button.transform);
            return button;
        }
        Button Board(string name)
        {
            var button = B(name, () => { });
            Add<Text>(name + "_Score", button.transform);
            return button;
        }

        // The shop panel must be the Canvas's child at index 12.
        var settings = Panel("SettingsPanel");
        B("Settings", () => ui.OpenSettings(settings.gameObject));
        MusicToggle(ui, settings);
        B("CloseSettings", () => ui.CloseSettings(settings.gameObject), settings);
        var credits = Panel("CreditsPanel");
        B("Credits", () => ui.OpenCreditInfo(credits.gameObject));
        B("CloseCredits", () => ui.CloseCreditInfo(credits.gameObject), credits);
        var privacy = Panel("PrivacyPanel");
        B("Privacy", () => ui.OpenPrivacy(privacy.gameObject));
        B("ClosePrivacy", () => ui.ClosePrivacy(privacy.gameObject), privacy);
        B("LBLogin", () => { });
        planets.informations = Add<Text>("Information", canvas);
        planets.refPlanet = Add<Image>("Planet", canvas);
        planets.bottomImg = Add<Image>("Surface", canvas);
        B("Saturien", () => ui.loadScene("Easy"));
        planets.Medium = PlanetButton("Pyropus", "Medium");
        // The Canvas's children so far are SettingsPanel, Settings, CreditsPanel, Credits,
        // PrivacyPanel, Privacy, LBLogin, Information, Planet, Surface, Saturien and Pyropus,
        // indices 0 to 11, so this panel lands at 12. Any Canvas child made before it shifts that
        // index.
        var shop = Panel("ShopPanel");
        // The buy button sits inside the shop panel, so it can be clicked only while that panel is
        // active.
        shopping.buyBtn = B("BuyNoAds", shopping.buyBundle, shop);
        Add<Text>("Price", shopping.buyBtn.transform);
        B("CloseShop", () => shopping.CloseShopMenu(shop.gameObject), shop);
        B("Shop", () => shopping.OpenShopMenu(shop.gameObject));
        planets.Hard = PlanetButton("Gliese", "Hard");
        planets.lbSaturian = Board("lbSaturian");
        planets.lbPyropus = Board("lbPyropus");
        planets.lbGliese = Board("lbGliese");
        B("Info", planets.infoClick);
        planets.info = B("InfoPopup", planets.infoOff, active: false);
    }

    /// <summary>
    /// Builds a level and wires each script to the objects it needs: the touch area, the ship with
    /// its edge, the texts and meters, the pause and revive menus, the shooter and the help pages.
    /// Pref keys get the level name appended, such as HighScore_Hard.
    /// </summary>
    static void Planet(string level, float speed, float spawnTime)
    {
        Make("Reset").AddComponent<Reset>();
        var canvas = Make("Canvas").transform;
        var uiObject = Make("UI");
        var ui = uiObject.AddComponent<UIHandler>();
        var manager = uiObject.AddComponent<UIManager>();
        // Replaces the static touch area, ship and edge with this level's, which Do and Contacts
        // use from then on.
        touch = Make("TouchArea");
        var handler = touch.AddComponent<Handler>();
        touch.AddComponent<BoxCollider2D>();

        ship = Make("SpaceShip");
        var shipControl = ship.AddComponent<SSController>();
        ship.AddComponent<AudioSource>();
        ship.AddComponent<SpriteRenderer>();
        Add<SpriteRenderer>("LED", ship.transform);
        Add<Animator>("Crew", ship.transform);
        // As a child of the ship it is destroyed along with it. Contacts sends it the collisions
        // of objects that come near the ship off its facing.
        edge = Make("Edge", ship.transform);
        var edgeControl = edge.AddComponent<EdgeDestroy>();
        // The ship's and the edge's controllers share the same touch area and the same UI object.
        shipControl.OtherGameObject = edgeControl.otherGameObject = touch;
        shipControl.UIManager = edgeControl.UIManager = uiObject;
        shipControl.astrototalscore = "AstroTotal_" + level;
        edgeControl.alientotalscore = "AlienTotal_" + level;

        handler.SpaceShip = ui.SpaceShip = ship;
        handler.commander = Add<Text>("Commander", canvas);
        handler.CommReact = Add<Image>("CommReact", canvas);
        handler.alienText_Current = Add<Text>("Aliens", canvas);
        handler.alienText_Total = Add<Text>("AliensTotal", canvas);
        handler.astroText_Current = Add<Text>("Astronauts", canvas);
        handler.astroText_Total = Add<Text>("AstronautsTotal", canvas);
        handler.score_Current = Add<Text>("Score", canvas);
        handler.score_High = Add<Text>("HighScore", canvas);
        handler.ssHealthMeter = ui.health = Add<Image>("Health", canvas);
        handler.trustedLevel = ui.trust = Add<Image>("Trust", canvas);
        handler.healthMeter = 0.25f;
        handler.sensitivity = 0.1f;
        handler.highScore = "HighScore_" + level;
        handler.advbotUnlock = true;
        handler.indPanel = Make("Radar", canvas);
        foreach (var side in new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW" }) Add<Image>("Radar_" + side, handler.indPanel.transform);
        ui.pauseBtn = Btn("Pause", canvas, ui.Pause);
        // Starts inactive, and both the UI handler and the shooter get it.
        var countDown = Make("CountDown", canvas, false);
        countDown.AddComponent<Image>();
        countDown.AddComponent<Animator>();
        ui.countDown = countDown;
        ui.totaladwatch = 2;

        var pause = Make("PauseMenu", canvas).transform;
        handler.pausemenu = ui.pauseMenu = pause.gameObject;
        ui.title = Add<Image>("Title", pause);
        ui.resume = Btn("Resume", pause, ui.Play);
        Btn("Restart", pause, ui.Restart);
        Btn("Home", pause, () => manager.DirloadScene("MainMenu"));
        MusicToggle(manager, pause);
        Add<Text>("Txt_ScoreText", pause);
        Add<Text>("Txt_HG_Score", pause);
        ui.totalPanel = Make("TotalPanel", pause);
        foreach (var name in new[] { "Txt_Total_Alien", "Txt_Total_Astro", "Txt_Total_Trust", "Txt_Total_Health" }) Add<Text>(name, ui.totalPanel.transform);
        ui.currentPanel = Make("CurrentPanel", pause);
        foreach (var name in new[] { "Txt_CU_Alien", "Txt_CU_Astro", "Txt_CU_TL", "Tst_CU_SSHealth" }) Add<Text>(name, ui.currentPanel.transform);
        ui.addWatch = Add<Image>("AdRevive", pause);
        Btn("WatchAd", ui.addWatch.transform, ui.Rewardvideo);
        ui.addTitle = Add<Image>("AdTitle", ui.addWatch.transform);
        Btn("CloseRevive", ui.addWatch.transform, ui.AdPanelClose);
        ui.noadsretrieve = Add<Image>("NoAdsRevive", pause, false);
        Btn("Revive", ui.noadsretrieve.transform, ui.RetrieveNoAds);
        ui.retryTitle = Add<Image>("RetryTitle", ui.noadsretrieve.transform);

        var shooter = Make("Shooter").AddComponent<ShooterBehav>();
        shooter.speed = speed;
        shooter.spawnTime = spawnTime;
        shooter.countDown = countDown;
        shooter.astronautName = "Astronaut";
        shooter.alienName = "Alien";

        var instructions = Make("Instructions").AddComponent<Instructions>();
        Btn("Help", canvas, instructions.OpenInstruct);
        instructions.InsPanel = Add<Image>("InsPanel", canvas);
        instructions.panel = Add<Image>("Page", instructions.InsPanel.transform);
        instructions.btnHighlight = new[] { "Btn_One", "Btn_Two", "Btn_Three", "Btn_Four" }.Select(name =>
        {
            // Declared before the call so the click action captures the variable, which holds the
            // button by the time anyone clicks. ToArray runs the Select at once.
            Button button = null;
            button = Btn(name, instructions.InsPanel.transform, () => instructions.ButtonToggle(button));
            // The highlight list holds the Image added to each button, not the button.
            return button.gameObject.AddComponent<Image>();
        }).ToArray();
        instructions.Play = Btn("Play", instructions.InsPanel.transform, instructions.CloseInstruct);
    }

    /// A prefab: the astronaut with its dead look on its first child, or the alien with its explosion.
    static GameObject Prefab(string name, string tag)
    {
        var g = new GameObject(name) { tag = tag };
        g.AddComponent<Rigidbody2D>();
        // Disabled, so Contacts ignores a copy until a script enables its collider.
        g.AddComponent<Collider2D>().enabled = false;
        g.AddComponent<AudioSource>();
        // Tag Enims gets an Explosion child with an Animator. Any other tag gets a sprite and a
        // Dead child showing the AstronautDead sprite.
        if (tag == "Enims") Add<Animator>("Explosion", g.transform);
        else
        {
            g.AddComponent<SpriteRenderer>();
            Add<SpriteRenderer>("Dead", g.transform).sprite = new Sprite { name = "AstronautDead" };
        }
        return g;
    }
}
