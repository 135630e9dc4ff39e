// The content of the game's three Unity scenes (0.Init, 1.Home, 2.Game), which are not shipped: each builder
// makes the scene's root objects with the game's components and sets only what the engine's defaults for
// still-null inspector fields can't give: shared references, array and list
// contents, numbers, enum choices, prefabs with the children, colliders and tags the code relies on, and the
// buttons whose public handlers only the scene wires.
using System;
using System.Collections.Generic;
using Evvezo.Utils;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("0.Init", BuildInit);
        EngineHost.RegisterScene("1.Home", BuildHome);
        EngineHost.RegisterScene("2.Game", BuildGame);
    }

    // ---------- 0.Init: the start screen and the managers kept across scenes ----------
    static void BuildInit()
    {
        // Creation order is Awake order: the log console first, remote config before the player data
        // (its defaults give the starting gold, diamonds and lives), the player data before localisation.
        var console = Global<ConsoleIngame>("ConsoleIngame");
        Btn(console.transform, "btnShowLog", console.ShowLog_Click);
        Global<FPSDisplay>("FPSDisplay");
        Global<RemoteCfg>("RemoteCfg");
        var ui = Global<UISupport>("UISupport");
        ui.objAdsSupport = Go("objAdsSupport", ui.transform, false);
        var data = Go("GameData");
        data.AddComponent<GlobalData>();
        data.AddComponent<FileDownloader>();
        data.AddComponent<SongItemData>();
        data.AddComponent<ShopData>();
        data.AddComponent<AchievementData>();
        data.AddComponent<PlayerData>();
        Global<LocalizationManager>("LocalizationManager");
        Global<SoundManager>("SoundManager");
        Global<AudioPlayer>("AudioPlayer");
        Global<SuperpoweredSDK>("SuperpoweredSDK");

        // Balls (ids 1..5 of shopconfig), the ball shadow, roads (ids 1..4) and skyboxes (song themes).
        var prefabs = Global<PrefabSupport>("PrefabSupport");
        var holder = Go("Prefabs", prefabs.transform, false);
        prefabs.ballPrefabs = new GameObject[5];
        for (int i = 0; i < prefabs.ballPrefabs.Length; i++)
        {
            var ball = Go("Ball" + (i + 1), holder.transform);
            Box(ball, Vector3.one, null);
            Go("Mesh", ball.transform).AddComponent<MeshRenderer>();
            prefabs.ballPrefabs[i] = ball;
        }
        prefabs.shadowPrefab = Go("Shadow", holder.transform);
        prefabs.shadowPrefab.AddComponent<SpriteRenderer>();
        prefabs.roadMaterials = Materials("Road", 4);
        prefabs.skyboxMaterials = Materials("Skybox", 6);

        var ads = Global<AdsManager>("AdsManager");
        ads.mainAdn = ads.secondaryAdn = ads.gameObject.AddComponent<IronSourceAdNetwork>();
        Global<InAppPurchaser>("InAppPurchaser");
        Global<AnalyticHelper>("AnalyticHelper");
        Global<AppsFlyerInit>("AppsFlyerInit");
        Global<SoomlaAdsTrackingManager>("SoomlaAdsTrackingManager");
        Global<FirebaseSDK>("FirebaseSDK");
        Global<CoreUser>("CoreUser");
        Global<Configuration>("Configuration");
        Global<BoardManager>("BoardManager");

        // The build's switches, as set in the scene; the environment may turn them (1 = on).
        var init = Add<InitController>("InitController");
        init.isRelease = Flag("RELEASE_MODE", false);
        init.isTest = Flag("TEST_MODE", false);
        init.isDisableEndlessMode = !Flag("ENDLESS_MODE", false);
        init.isGodMode = Flag("GOD_MODE", false);
    }

    // ---------- 1.Home: song list, tabs (home, shop, settings) and the home popups ----------
    static void BuildHome()
    {
        var canvas = Go("Canvas").transform;
        var home = Add<HomeController>("HomeController", canvas);
        var shop = Add<ShopManager>("Shop", canvas);
        var settings = Add<SettingManager>("Settings", canvas);
        ShopContent(shop);
        home.homeTrans = Go("HomePanel", canvas).transform;
        home.shopTrans = shop.transform;
        home.settingTrans = settings.transform;
        Add<LocalizedText>("lbFreeItems", home.homeTrans).key = "FREE_ITEMS";   // a label that follows the language

        // One button per Language, in enum order (the button's index is the language), each with its label.
        settings.objLanguage = Go("objLanguage", settings.transform);
        var languages = (Language[])Enum.GetValues(typeof(Language));
        settings.btnChooseLanguage = new Button[languages.Length];
        for (int i = 0; i < languages.Length; i++)
        {
            settings.btnChooseLanguage[i] = Btn(settings.objLanguage.transform, languages[i].ToString());
            Add<Text>("Label", settings.btnChooseLanguage[i].transform).text = languages[i].ToString();
        }
        // The god-mode row is hidden as a whole in release builds (btnGodMode's parent).
        settings.btnGodMode = Btn(Go("GodMode", settings.transform).transform, "btnGodMode");

        // The daily gift: days 1..4 show their diamonds, day 5 its picture.
        var daily = Add<DailyReward>("DailyReward", canvas);
        var reward = Go("4.Reward", Window(daily, false)).transform;
        for (int day = 1; day <= 5; day++)
        {
            var d = Add<Image>("Day" + day, reward).transform;
            Go("check", d);
            if (day < 5) Add<Text>("value", d); else Add<Image>("image", d);
        }
        // The popups' lists and labels sit in their (hidden) windows, so closed popups show and offer nothing.
        var achievements = Add<AchievementUI>("AchievementUI", canvas);
        achievements.viewPort = Add<RectTransform>("viewPort", Window(achievements, false));
        achievements.contents = Add<RectTransform>("contents", achievements.viewPort);
        Premium(canvas);
        var free = Add<FreeItemShop>("FreeItemShop", canvas);
        free.shopList = Add<RectTransform>("shopList", Window(free, false));
        Window(Add<PurchaseShop>("PurchaseShop", canvas), false);
        Window(Add<FileSelector>("FileSelector", canvas), false);
        Add<SongController>("SongController");      // reads an imported song's audio
        // The song item prefab: its delete button is wired in the prefab to SongObject's delete handler.
        home.songPrefab = Add<SongObject>("songPrefab", home.transform);
        EngineHost.AddPersistentListener(Btn(home.songPrefab.transform, "BtnDelete").onClick, home.songPrefab, "BtnDeleteSong_Click");
        var board = Add<LeaderBoardUI>("LeaderBoard", canvas);
        Btn(board.transform, "btnFacebookLogin", board.FacebookLogin_Click);
        Add<View3DBall>("View3DBall", canvas);
    }

    // ---------- 2.Game: the run (roads, runner and ball, obstacles), its UI and end screens ----------
    static void BuildGame()
    {
        var splines = new List<CurvySpline>();
        for (int i = 0; i < 3; i++) splines.Add(Add<CurvySpline>("Spline" + i));

        // The runner follows the roads; the ball rides on it, the collector behind it takes back what was passed.
        var runner = Add<RunnerController>("Runner");
        runner.OnControlPointReached.AddListener(runner.OnCPReached);
        runner.OnEndReached.AddListener(runner.OnEndCPReached);
        var ball = Add<BallController>("Ball", runner.transform);
        ball.transform.localPosition = new Vector3(0, 1, 0);
        Box(ball.gameObject, Vector3.one, null);
        var collector = Add<Collector>("Collector", runner.transform);
        collector.transform.localPosition = new Vector3(0, 0, -12);
        Box(collector.gameObject, new Vector3(24, 24, 4), null);

        var run = Add<InfiniteRun>("InfiniteRun");
        run.ListSplines = splines;
        run.TrackSpline = run.CurrSpline = splines[0];
        run.Controller = runner;
        run.speedDefault = 30f;
        run.roundSupport = Add<Image>("roundSupport", Go("Canvas").transform);
        run.roundSupport.gameObject.SetActive(false);

        // Obstacle prefabs, kept in an inactive holder: the pools copy them. Collider boxes are in local units.
        var holder = Go("Prefabs", null, false).transform;
        var staticBall = Add<StaticBall>("StaticBall", holder);
        Obstacle(staticBall.gameObject, "Arrow", "Shadow");
        Box(Go("MissTracker", staticBall.transform), new Vector3(12, 4, 0.5f), "MissStaticTracker").center = new Vector3(0, 1, 1.5f);
        staticBall.transform.Find("Shadow").gameObject.AddComponent<SpriteRenderer>();
        var moveBall = Add<MoveBall>("MoveBall", holder);
        Obstacle(moveBall.gameObject, "Arrow", "Shadow");
        Box(Go("MissTracker", moveBall.transform), new Vector3(12, 4, 0.5f), "MissMoveTracker").center = new Vector3(0, 1, 1.5f);
        moveBall.transform.Find("Shadow").gameObject.AddComponent<SpriteRenderer>();
        var trap = Add<ColorBallTrap>("ColorBallTrap", holder);
        Obstacle(trap.gameObject, "Body");
        Go("Arrow", trap.transform.Find("Body"));
        var gate = Add<ColorGate>("ColorGate", holder);
        Obstacle(gate.gameObject, "Body");
        gate.gateCollider = gate.GetComponent<BoxCollider>();
        gate.gateCollider.size = new Vector3(12, 6, 0.5f);
        gate.transform.Find("Body").gameObject.AddComponent<MeshRenderer>();
        var gold = Add<GoldItem>("GoldItem", holder);
        Box(Go("Gold", gold.transform), Vector3.one * 1.5f, "Gold");     // child 0: the coin the ball takes
        Obstacle(gold.gameObject, "Explore");
        gold.explore = gold.transform.Find("Explore").gameObject.AddComponent<ParticleSystem>();
        var box = Add<MisteryBox>("MisteryBox", holder);
        Obstacle(box.gameObject, "Explore");
        box.boxTrans = Go("Box", box.transform).transform;
        Box(box.boxTrans.gameObject, Vector3.one * 2, "Mistery");
        box.explore = box.transform.Find("Explore").gameObject.AddComponent<ParticleSystem>();
        var explore = Add<BallExplore>("BallExplore", holder);
        var burst = Add<ParticleSystem>("Explore", explore.transform).transform;
        foreach (var part in new[] { "Beam", "Dust", "InnerRing", "GrowRing" }) Add<ParticleSystem>(part, burst);
        run.staticBallTrapPrefab = staticBall;
        run.moveBallTrapPrefab = moveBall;
        run.colorTrapPrefab = trap;
        run.colorGatePrefab = gate;
        run.goldItemPrefab = gold;
        run.misteryBoxPrefab = box;
        run.ballExplorePrefab = explore;

        var test = Add<InfiniteTest>("InfiniteTest");
        test.ListSplines = new List<CurvySpline>(splines);
        test.TrackSpline = splines[0];
        test.Controller = runner;
        Add<SongController>("SongController");

        // Game UI: the tutorial's button and pictures live in its window, so hiding it hides them.
        var game = Add<GameController>("GameController");
        game.ball = ball;
        game.tutorialTrans = Go("tutorialTrans", game.transform).transform;
        game.sprTutorialBg = Add<Image>("sprTutorialBg", game.tutorialTrans);
        game.sprTutorial = Add<Image>("sprTutorial", game.tutorialTrans);
        game.btnGo = Btn(game.tutorialTrans, "btnGo");
        game.btnGo.gameObject.AddComponent<Image>();

        // The end screen fades in as a whole: its stars and the buttons' icons must be inside its Window
        // when EndGame wakes (it takes them out of the fade), and the Window stays hidden until the end.
        var end = Add<EndGame>("EndGame");
        end.windowAnimation = WAnimation.FADE;
        var w = Window(end, true);
        w.gameObject.AddComponent<HiddenAtStart>();
        end.stars = new[] { Add<Image>("Star1", w), Add<Image>("Star2", w), Add<Image>("Star3", w) };
        foreach (var name in new[] { "btnHome", "btnReplay", "btnReplayAds", "btnShare", "btnNewSongPlay", "btnNewSongUnlock" })
        {
            var b = Btn(w, name);
            b.gameObject.AddComponent<Image>();
            Add<Image>("Icon", b.transform);
        }
        end.btnHome = w.Find("btnHome").GetComponent<Button>();
        end.btnReplay = w.Find("btnReplay").GetComponent<Button>();
        end.btnReplayAds = w.Find("btnReplayAds").GetComponent<Button>();
        end.btnShare = w.Find("btnShare").GetComponent<Button>();
        end.btnNewSongPlay = w.Find("btnNewSongPlay").GetComponent<Button>();
        end.btnNewSongUnlock = w.Find("btnNewSongUnlock").GetComponent<Button>();
        end.lbSongName = Add<Text>("lbSongName", w);
        end.lbTotalScore = Add<Text>("lbTotalScore", w);
        end.lbBestScore = Add<Text>("lbBestScore", w);
        end.lbGold = Add<Text>("lbGold", w);
        end.objNewRecord = Go("objNewRecord", w);
        end.lbCongratulation = Add<Text>("lbCongratulation", w);
        end.lbDescription = Add<Text>("lbDescription", w);
        end.objNewSong = Go("objNewSong", w);
        end.lbNewSongName = Add<Text>("lbNewSongName", end.objNewSong.transform);

        // The premium shop that a continue without enough diamonds opens, as on the home screen.
        Premium(null);

        // The mystery-box reward also fades in as a whole (its Window's own image is taken out of the fade).
        var mistery = Add<MisteryBoxReward>("MisteryBoxReward");
        mistery.windowAnimation = WAnimation.FADE;
        Window(mistery, true);
    }

    /// <summary>The premium shop popup: its list, currency label and close button in its hidden window.</summary>
    static void Premium(Transform parent)
    {
        var premium = Add<PremiumShop>("PremiumShop", parent);
        var pw = Window(premium, false);
        premium.viewPort = Add<RectTransform>("viewPort", pw);
        premium.shopList = Add<RectTransform>("shopList", premium.viewPort);
        premium.sprCurrency = Add<Image>("sprCurrency", pw);
        premium.lbCurrency = Add<Text>("lbCurrency", pw);
        premium.btnCloseSub = Btn(pw, "btnCloseSub");
        premium.shopPrefab = Row<ShopObject>(premium.transform);
    }

    /// <summary>The shop tab: each page (BallShop, RoadShop, TreasureShop) holds its list, labels and buttons;
    /// the row prefabs wait in an inactive holder (the pools copy them).</summary>
    static void ShopContent(ShopManager shop)
    {
        var ball = Go("BallShop", shop.transform).transform;
        shop.ballList = Add<RectTransform>("List", ball);
        shop.ballDescription = Add<Text>("Description", ball);
        shop.btnBallSelect = Btn(ball, "BtnSelect");
        shop.objBallSelected = Go("Selected", ball);
        shop.ballPrefab = Row<BallShopObject>(shop.transform);
        var road = Go("RoadShop", shop.transform).transform;
        shop.roadList = Add<RectTransform>("List", road);
        shop.roadDescription = Add<Text>("Description", road);
        shop.demoRoadItem = Add<Image>("DemoRoad", Go("Demo", road).transform);
        shop.btnRoadSelect = Btn(road, "BtnSelect");
        shop.objRoadSelected = Go("Selected", road);
        shop.roadPrefab = Row<RoadShopObject>(shop.transform);
        shop.shopList = Add<RectTransform>("List", Go("TreasureShop", shop.transform).transform);
        shop.shopPrefab = Row<ShopObject>(shop.transform);
    }

    static T Row<T>(Transform parent) where T : Component
    {
        var row = Add<T>(typeof(T).Name, Go("Prefabs", parent, false).transform);
        row.gameObject.AddComponent<RowName>();
        return row;
    }

    /// <summary>Scene content: a shop row takes the name "item-Id" of the shopconfig row it shows, so that
    /// a command can reach one row (click item-11/BtnPay) as a finger would.</summary>
    class RowName : MonoBehaviour
    {
        void LateUpdate()
        {
            foreach (var c in GetComponents<MonoBehaviour>())
                if (c.GetType().GetField("itemInfor")?.GetValue(c) is ShopItem s) name = "item-" + s.Id;
        }
    }

    // ---------- helpers ----------
    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent);
        if (!active) g.SetActive(false);
        return g;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();

    /// <summary>A root object kept across scenes (GlobalData keeps the first object of each name).</summary>
    static T Global<T>(string name) where T : Component
    {
        var g = Go(name);
        g.AddComponent<GlobalData>();
        return g.AddComponent<T>();
    }

    static Button Btn(Transform parent, string name, UnityAction onClick = null)
    {
        var b = Add<Button>(name, parent);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A trigger box (what the stand-in's contacts use) on g, with an optional tag.</summary>
    static BoxCollider Box(GameObject g, Vector3 size, string tag)
    {
        var c = g.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.size = size;
        if (tag != null) g.tag = tag;
        return c;
    }

    /// <summary>An obstacle prefab's root: a small trigger box for the collector and the named children,
    /// then the debug timer label every obstacle shows.</summary>
    static void Obstacle(GameObject g, params string[] children)
    {
        Box(g, Vector3.one, null);
        foreach (var c in children) Go(c, g.transform);
        Add<TextMesh>("TimeAppear", g.transform);
    }

    /// <summary>A SettingUI's Window, with the Image the code takes as its background.</summary>
    static Transform Window(SettingUI ui, bool active)
    {
        var w = Go("Window", ui.transform, active);
        w.AddComponent<Image>();
        return w.transform;
    }

    static Material[] Materials(string name, int count)
    {
        var list = new Material[count];
        for (int i = 0; i < count; i++) list[i] = new Material { name = name + (i + 1) };
        return list;
    }

    static bool Flag(string name, bool byDefault)
    {
        string v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? byDefault : v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Scene content: the object is hidden from the first frame on, once every component of the
    /// scene has woken with it in place (EndGame's fade collects the images of its window when it wakes).</summary>
    class HiddenAtStart : MonoBehaviour
    {
        void Start() { gameObject.SetActive(false); }
    }
}
