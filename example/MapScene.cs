/*
 * Builds the Preloader and Map scenes and drives a player through them. BuildMap lays out one map
 * level button per level plus mapExtraLevels, with cookies along the path, then builds the player,
 * shop and confirm panels, the start level panel and the panels from BuildMapPanels under an
 * inactive canvas, which it activates last. StartFromPreloader runs Setup, loads the preloader,
 * taps play and waits for the map. OnMap reads command lines and passes them to Command until one
 * leaves the map; otherwise it waits for the current level's unlock, opens its start panel and
 * taps that panel's first shown element to play.
 */
using Func = System.Func<string>;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "Preloader" and "Map" scenes.
/// </summary>
public static partial class Host
{
    /// <summary>
    /// The map gets this many level buttons beyond LevelManager.inst.countLevels.
    /// </summary>
    public const int mapExtraLevels = 3;
    /// <summary>
    /// This is the vertical distance between one map level and the next, and between one pair of
    /// cookies and the next.
    /// </summary>
    const float levelStep = 250;

    // A component on a new object; under an inactive root its Awake waits until the scene is switched on.
    static T Part<T>(string name, Transform parent) where T : Component
    {
        // Returns the new component, not the object, so the caller can set its fields at once.
        return Add(name, parent, typeof(RectTransform)).AddComponent<T>();
    }

    /// <summary>
    /// The text is set literally, so no Localize term is attached.
    /// </summary>
    static Text PlainText(string name, Transform parent, string text)
    {
        var t = AddText(name, parent);
        t.text = text;
        return t;
    }

    // The start bonuses chosen on the map fly into the game: they live across scenes.
    static void BuildMigrateBonuses()
    {
        // The root is kept across scene loads, and both BuildMap and BuildGame call this method.
        // The check makes sure only the first call builds it.
        if (Object.FindObjectOfType<UIMigrateBonuses>()) return;
        var root = Root("MigrateBonuses");
        Object.DontDestroyOnLoad(root);
        var bonuses = Part<UIMigrateBonuses>("MigrateBonuses", root.transform);
        // The order here is Steps, Firework, Bomb, the same as the start level panel's bonuses.
        foreach (var type in new[] { ItemManager.ItemType.Steps, ItemManager.ItemType.Firework, ItemManager.ItemType.Bomb })
        {
            var startBonus = Part<UIStartBonus>(type.ToString(), bonuses.transform);
            startBonus.itemType = type;
            Add<Image>("icon", startBonus.transform);
        }
        // The root is switched on only after every start bonus is built, so their Awake sees their
        // icons.
        root.SetActive(true);
    }

    static partial void BuildPreloader()
    {
        var root = Root("Canvas");
        var pre = Part<UIPreloader>("Preloader", root.transform);
        // Both layouts get their own slider with the same name, "progress".
        pre.Landscape = Add("Landscape", pre.transform, typeof(RectTransform));
        pre.Portrait = Add("Portrait", pre.transform, typeof(RectTransform));
        Add<Slider>("progress", pre.Landscape.transform);
        Add<Slider>("progress", pre.Portrait.transform);
        pre.playBtn = AddButton("playBtn", pre.transform, pre.OnClickPlayBtn).gameObject;
        // The preloader gets canWaitClick set to true.
        pre.canWaitClick = true;
        root.SetActive(true);
    }

    static partial void BuildMap()
    {
        BuildMigrateBonuses();
        var root = Root("Canvas");
        var canvas = root.transform;
        var map = root.AddComponent<MapUI>();

        // The viewport takes the screen size at build time. It does not follow a later rotate.
        var view = Add<RectTransform>("Viewport", canvas);
        view.sizeDelta = new Vector2(Screen.width, Screen.height);
        var back = Part<UIParallax>("Back", view);
        map.content = Add<RectTransform>("Content", view);
        // The parallax back follows the content that holds the level buttons.
        back.target = map.content;
        var cookies = Part<UIMapCookiesFx>("Cookies", map.content);
        // The map and the cookie effect share one Levels container. OnMap finds the current level
        // by its child index in that container.
        map.levels = cookies.levels = Add<RectTransform>("Levels", map.content);
        // For example, with 20 levels the map gets 23 buttons.
        int count = LevelManager.inst.countLevels + mapExtraLevels;
        for (int i = 0; i < count; i++)
        {
            var level = Part<UIMapLevel>("Level", map.levels);
            ((RectTransform)level.transform).anchoredPosition = new Vector2(i % 2 == 0 ? -150 : 150, -500 + i * levelStep);
            // Button names are 1-based and contain a space, such as "level 3". Command takes the
            // whole rest of the line as the name, so "click level 3" taps the third level.
            AddButton("level " + (i + 1), level.transform, level.OnClick);
            level.current = Add("current", level.transform);
            level.disabled = Add("disabled", level.transform, typeof(Animator));
            // The disabled cover gets a one-second "unlock" state.
            level.disabled.GetComponent<Animator>().AddState("unlock", 1f);
            level.star1 = Add("star1", level.transform);
            level.star2 = Add("star2", level.transform);
            level.star3 = Add("star3", level.transform);
            level.shane = Add("shane", level.transform);
            level.reward = Add("reward", level.transform);
            level.numLabel = AddText("num", level.transform);
            level.playerAvatar = Add<Image>("avatar", Add("player", level.transform, typeof(RectTransform)).transform);
            // the cookies on the path below this level
            for (int c = -1; c <= 1; c += 2)
                Add<Image>("cookie", cookies.transform).transform.localPosition = new Vector3(c * 80, -600 + i * levelStep);
        }

        var main = Part<UIMapMainPanel>("MainPanel", canvas);
        main.Landscape = Add("Landscape", main.transform, typeof(RectTransform));
        main.Portrait = Add("Portrait", main.transform, typeof(RectTransform));
        main.MobileLandscape = Add("MobileLandscape", main.transform, typeof(RectTransform));
        // The chest lock is put only under the Portrait layout, with isChest set.
        Part<UILockBtn>("chestLock", main.Portrait.transform).isChest = true;

        var player = Part<UIPlayerPanel>("PlayerPanel", canvas);
        player.modal = false;
        var money = Add("money", player.transform, typeof(RectTransform));
        Add<Image>("icon", money.transform);
        player.moneyText = AddText("moneyText", money.transform);
        player.moneyText.gameObject.AddComponent<UIPlayerDataText>().dataName = "prem";
        player.moneyPlusBtn = AddButton("moneyPlusBtn", money.transform, player.OnClickPremPlus).gameObject;
        var lives = Part<UILifeBinding>("lives", player.transform);
        lives.life = Add<Image>("life", lives.transform).gameObject;
        lives.unlim = Add<Image>("unlim", lives.transform).gameObject;
        AddText("lifeText", lives.life.transform).gameObject.AddComponent<UIPlayerDataText>().dataName = "life";
        // Status reads this Text to print the lives timer.
        Part<UIGotLifeTime>("lifeTime", player.transform).gameObject.AddComponent<Text>();
        player.lifePlusBtn = AddButton("lifePlusBtn", player.transform, player.OnClickLifePlus).gameObject;
        // On the map, the menu button calls OnClickExit rather than the game's OnClickBackBtn.
        player.menuBtn = AddButton("menuBtn", player.transform, player.OnClickExit).gameObject;

        BuildStartLevelPanel(canvas);

        var shop = Part<UILifesShopPanel>("LifesShopPanel", canvas);
        // The price texts "30" and "100" are set literally inside their buy and refill buttons.
        shop.oneLifePrice = PlainText("oneLifePrice", AddButton("buy", shop.transform, shop.OnBuyClick).transform, "30");
        shop.refillLifePrice = PlainText("refillLifePrice", AddButton("refill", shop.transform, shop.OnRefillClick).transform, "100");
        shop.watchVideoBtn = AddButton("video", shop.transform, shop.OnWatchVideoClick);
        AddButton("close", shop.transform, shop.Hide);

        var lifesOut = Part<UILifesOutPanel>("LifesOutPanel", canvas);
        AddButton("buy", lifesOut.transform, lifesOut.OnBuyClick);
        AddButton("wait", lifesOut.transform, lifesOut.OnWaitClick);

        var coins = Part<UICoinsShopPanel>("CoinsShopPanel", canvas);
        // There are four packs, each with two price texts: "jewels" with isCase true and "price"
        // with isCase false. Both carry the pack's index.
        for (int i = 0; i < 4; i++)
        {
            var pack = Add("pack" + i, coins.transform, typeof(RectTransform));
            foreach (bool isCase in new[] { true, false })
            {
                var price = AddText(isCase ? "jewels" : "price", pack.transform).gameObject.AddComponent<UITextPurshasesPrice>();
                price.isCase = isCase;
                price.pack = i;
            }
        }
        AddButton("close", coins.transform, coins.Hide);

        Confirm("ExitConfirmPanel", canvas, "exit_confirm");
        BuildMapPanels(canvas);
        // The true argument is needed: the whole canvas is still inactive, and without it the
        // search would skip the panel. The panel comes from BuildMapPanels, so this lookup must
        // follow that call.
        map.taskPanel = root.GetComponentInChildren<UIGameTaskPanel>(true);
        root.SetActive(true);
    }

    static void BuildStartLevelPanel(Transform canvas)
    {
        // The panel's animator gets a "show" and a "hide" state of 0.25 seconds each.
        var panel = Part<UIStartLevelPanel>("StartLevelPanel", canvas);
        // the game starts when the hide animation ends
        var anim = panel.gameObject.AddComponent<Animator>();
        anim.AddState("show", 0.25f);
        anim.AddState("hide", 0.25f);
        var stars = Add("stars", panel.transform, typeof(RectTransform));
        for (int i = 0; i < 3; i++) Add("star", stars.transform, typeof(RectTransform));
        SetField(panel, "stars", stars.transform);
        SetField(panel, "levelText", AddText("levelText", panel.transform, "level_num"));
        var mode = Part<UIGameMode>("mode", panel.transform);
        // This array's length is (int)GameMode.Mix6. The game scene's UIGameMode has
        // (int)GameMode.Emptiness + 1 slots instead.
        mode.mods = new GameObject[(int)GameMode.Mix6];
        for (int i = 0; i < mode.mods.Length; i++) mode.mods[i] = Add("mode" + i, mode.transform, typeof(RectTransform));
        SetField(panel, "gameMode", mode);
        SetField(panel, "rewardCountText", AddText("count", Add("reward", panel.transform, typeof(RectTransform)).transform));
        var goals = Add("goals", panel.transform, typeof(RectTransform), typeof(GridLayoutGroup));
        // The goals object has a GridLayoutGroup before its UITaskBar is added, so the task items
        // are laid out by that grid.
        SetField(goals.AddComponent<UITaskBar>(), "TaskPrefab", TaskItemPrefab());

        panel.bonuses = Add<RectTransform>("bonuses", panel.transform);
        var types = new[] { ItemManager.ItemType.Steps, ItemManager.ItemType.Firework, ItemManager.ItemType.Bomb };
        var elems = new GameObject[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var bonus = Part<UIBonus>(types[i].ToString(), panel.bonuses);
            bonus.itemType = types[i];
            // Each bonus's toggle is on the bonus object itself, and its changes go to that
            // bonus's OnToggle.
            bonus.toggle = bonus.gameObject.AddComponent<Toggle>();
            bonus.toggle.onValueChanged.AddListener(bonus.OnToggle);
            elems[i] = bonus.gameObject;
        }
        SetField(panel, "bonusesElems", elems);
        // OnMap taps showElements[0] to play, so the play button must stay first.
        panel.showElements = new[]
        {
            AddButton("play", panel.transform, panel.OnPlayClick).gameObject,
            AddButton("close", panel.transform, panel.OnCloseClick).gameObject
        };
    }

    public static bool InScene(string name)
    {
        // This compares the active scene's name only.
        return SceneManager.GetActiveScene().name == name;
    }

    /// <summary>
    /// The game's start as a player goes through it: the preloader, the start comics on the first
    /// run, and the map; true once the map is shown.
    /// </summary>
    public static bool StartFromPreloader(TextWriter o)
    {
        // Setup resets the game's state and the engine before the preloader loads.
        Setup();
        SceneManager.LoadScene("Preloader");
        Engine.Step(0.1f);
        var pre = Object.FindObjectOfType<UIPreloader>();
        // It gives up after 10 seconds if the play button never shows.
        if (!Engine.RunUntil(() => pre.playBtn.activeSelf, 10)) return false;
        o.WriteLine("preloader: play");
        pre.playBtn.GetComponent<Button>().Click();
        Engine.Step(0.1f);
        // The start comics appear only on a first run. Otherwise the play button's handler goes on
        // to the map.
        if (InScene("ComicsStart"))
        {
            // the comics end by going to the map
            o.WriteLine("start comics");
            GameController.GotoMap();
        }
        // True only when the map scene is active and its player panel is visible within 10
        // seconds.
        return Engine.RunUntil(() => InScene("Map") && UIPlayerPanel.current && UIPlayerPanel.current.visible, 10);
    }

    /// <summary>
    /// The player on the map: command lines until one leaves the map (true) or the input ends
    /// after a level was played, or the exit is confirmed (false). Any other line, or the end of
    /// the input before any level, opens the current level's start panel and plays it.
    /// </summary>
    public static bool OnMap(Func read, TextWriter o, bool played)
    {
        Engine.Run(0.5f);
        // The current level is printed 1-based. A currentLevel of 0 shows as level 1.
        Status(string.Format("map: {0} levels, current level {1}", LevelManager.inst.countLevels, GameSave.inst.currentLevel + 1), o);
        for (var line = read(); ; line = read())
        {
            if (line != null && Command(line, o))
            {
                // A command that changed the scene or asked the game to quit ends the map turn
                // with true.
                if (!InScene("Map") || Application.isQuitRequested) return true;
                continue;
            }
            if (line == null && played) return false;
            var panel = UIStartLevelPanel.current;
            var front = PanelManager.front;
            // Any panel in front other than the start panel blocks playing. An empty line, or the
            // end of the input, is reported as "play (refused)".
            if (front && front != panel) Status(string.IsNullOrEmpty(line) ? "play (refused)" : line + " (refused)", o);
            else
            {
                // If the start panel is already showing, the level button is not tapped again.
                if (!panel.visible)
                {
                    // as a player waits for a new level's unlock before tapping it
                    var level = MapUI.current.levels.GetChild(GameSave.inst.currentLevel);
                    // The result of this wait is not checked, so the button is tapped even if the
                    // level is still locked after 10 seconds.
                    Engine.RunUntil(() => level.GetComponentInChildren<UIMapLevel>().enabledLevel, 10);
                    level.GetComponentInChildren<Button>().Click();
                }
                // It waits up to 2 seconds for the panel to show, then half a second more before
                // describing it.
                if (Engine.RunUntil(() => panel.visible, 2))
                {
                    Engine.Run(0.5f);
                    o.WriteLine("start panel: {0}", Describe(panel));
                    // Tapping play starts the level. The method then waits up to 10 seconds for
                    // the Game scene and its running level.
                    panel.showElements[0].GetComponent<Button>().Click();
                    if (Engine.RunUntil(() => InScene("Game") && Level.current, 10)) return true;
                }
                Status("the level did not start", o);
            }
            // A null line gets here only when no level has been played yet. After one attempt to
            // play, it returns false.
            if (line == null) return false;
        }
    }
}
