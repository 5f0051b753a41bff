/*
 * Tests for the Preloader and Map scenes that work their components directly: level buttons, the
 * start panel, the life and coin shops, rewards and the free-level limit. NewGame gives each test
 * a new save and the levels from the data file, with MapUI's statics reset, no video ready and
 * exceptions thrown. It can also mark a number of levels as won. OpenMap loads the Map scene and
 * returns its level buttons in order. The tests then press buttons, run the engine for a while and
 * check the save and the visible state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The class has no Dispose. NewGame resets MapUI's statics at the start of each test instead.
/// </summary>
public class MapTests
{
    // A new player's save and the levels the preloader loads, with the levels before `passed` won (stars 3, 2, 1, 3...).
    static void NewGame(int passed = 0)
    {
        // A random folder name gives each test a save of its own.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "map-tests", Path.GetRandomFileName());
        MapUI.ResetStatic();
        Host.Setup();
        // No video is ready unless a test sets one.
        ADManager.inst.videosReady = 0;
        Engine.throwExceptions = true;
        LevelManager.inst.LoadFromCash();
        for (int i = 0; i < passed; i++)
            GameSave.inst.CompleteLevel(i, 1000, 10, 3 - i % 3, 0);
    }

    static UIMapLevel[] OpenMap()
    {
        // The short run lets the map build its buttons before they are collected.
        SceneManager.LoadScene("Map");
        Engine.Run(0.2f);
        return MapUI.current.levels.GetComponentsInChildren<UIMapLevel>();
    }

    /// <summary>
    /// activeInHierarchy is used so that an object under a hidden parent counts as hidden.
    /// </summary>
    static bool Active(GameObject go) { return go.activeInHierarchy; }

    [Fact]
    public void PreloaderShowsComicsOnTheFirstRunThenTheMap()
    {
        NewGame();
        // The first run of the preloader leads to the start comics. Once they have been shown, the
        // same steps lead to the map.
        foreach (var scene in new[] { "ComicsStart", "Map" })
        {
            SceneManager.LoadScene("Preloader");
            var pre = Object.FindObjectOfType<UIPreloader>();
            Engine.Step(0.1f);
            // The play button appears only after loading, so the test waits for it for up to 5.
            Assert.True(Engine.RunUntil(() => pre.playBtn.activeSelf, 5));
            pre.playBtn.GetComponent<Button>().Click();
            Engine.Step(0.1f);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
        Assert.False(GameSave.inst.canShowStartComics);
        Assert.NotNull(MapUI.current);
    }

    [Fact]
    public void MapButtonsShowPassedCurrentAndLockedLevels()
    {
        NewGame(2);
        // Clearing the new-level index stops the unlock animation, so the first unpassed level is
        // shown as current at once.
        GameSave.inst.newLevelIndex = -1;
        var b = OpenMap();

        // The map has more buttons than there are levels, and the last one is labelled with the
        // total button count.
        Assert.Equal(LevelManager.inst.countLevels + Host.mapExtraLevels, b.Length);
        // With two levels won, the first shows 3 stars, the second 2, the third is current and
        // lit, and the fourth is locked.
        Assert.True(b[0].enabledLevel && Active(b[0].star3) && !Active(b[0].disabled));
        Assert.True(b[1].enabledLevel && Active(b[1].star2) && !Active(b[1].star3));
        Assert.True(b[2].enabledLevel && Active(b[2].current) && Active(b[2].shane) && !Active(b[2].disabled));
        Assert.True(!b[3].enabledLevel && Active(b[3].disabled) && !Active(b[3].current));
        Assert.Equal(b.Length.ToString(), b[b.Length - 1].numLabel.text);

        // Clicking a locked level opens no start panel.
        b[3].OnClick();
        Engine.Run(0.5f);
        Assert.False(UIStartLevelPanel.current.visible);
    }

    [Fact]
    public void NewLevelAfterWinUnlocksAndCookiesFly()
    {
        NewGame(1);
        var b = OpenMap();
        // The third cookie of the map's cookie effect is followed to see it fly.
        var cookie = MapUI.current.GetComponentInChildren<UIMapCookiesFx>().transform.GetChild(2).gameObject;
        var from = cookie.transform.position;
        // After winning level 1, the second button starts locked until the unlock plays.
        Assert.False(b[1].enabledLevel);

        // a task the win completed is shown first; the unlock follows its panel
        MapUI.current.taskPanel.Hide();
        Engine.Run(3);
        // Once the task panel is hidden and 3 seconds pass, level 2 is unlocked and current, the
        // new-level index is cleared, and the cookie has moved and faded out.
        Assert.True(b[1].enabledLevel && Active(b[1].current) && !Active(b[1].disabled));
        Assert.Equal(-1, GameSave.inst.newLevelIndex);
        Assert.NotEqual(from, cookie.transform.position);
        Assert.Equal(0f, cookie.GetComponent<Image>().color.a);
    }

    [Fact]
    public void MapOpensThePanelTheLevelAskedFor()
    {
        NewGame();
        MapUI.isLifesOut = true;
        OpenMap();
        // A request for the lives-out panel opens it instead of any start panel.
        Assert.True(UILifesOutPanel.current.visible && !UIStartLevelPanel.current.visible);

        MapUI.startSelectLevel = 1;
        OpenMap();
        // startSelectLevel opens that level's start panel and also sets the selected level.
        Assert.True(UIStartLevelPanel.current.visible && !UILifesOutPanel.current.visible);
        Assert.Equal(1, LevelManager.inst.selectLevel);
    }

    [Fact]
    public void StartPanelPlaysWithLivesAndOffersLivesWithout()
    {
        NewGame();
        var b = OpenMap();
        var panel = UIStartLevelPanel.current;
        b[0].OnClick();
        Engine.Run(0.5f);
        Assert.True(panel.visible);
        Assert.Equal("Level 1", panel.GetComponentInChildren<I2.Loc.Localize>().GetComponent<Text>().text);
        // Level 1 shows three start bonuses, and only one of them can be toggled.
        Assert.Equal(3, panel.bonuses.GetComponentsInChildren<UIBonus>().Length);
        Assert.Equal(1, panel.bonuses.GetComponentsInChildren<Toggle>().Count(t => t.interactable));

        // Taking the maximum number of lives leaves none, so Play cannot start the level and
        // closing the panel brings up the lives-out panel.
        GameSave.inst.AddLife(-Params.inst.maxLife);
        panel.OnPlayClick();
        panel.OnCloseClick();
        Engine.Run(0.5f);
        Assert.True(UILifesOutPanel.current.visible);

        GameSave.inst.AddLife(1);
        UILifesOutPanel.current.OnWaitClick();
        b[0].OnClick();
        Engine.Run(0.5f);
        var steps = panel.bonuses.GetComponentInChildren<UIBonus>();
        Assert.True(steps.toggle.isOn);
        GameSave.inst.AddPrem(ItemManager.inst.GetItemData(steps.itemType).price);
        steps.toggle.isOn = false;
        // With exactly its price in coins, turning the toggle off leaves one item and no coins.
        Assert.Equal(1, steps.itemCount);
        Assert.Equal(0, GameSave.inst.numPrem);

        panel.OnPlayClick();
        // On Play, the chosen bonus is moved to the carry-over holder that passes it into the Game
        // scene, and it is the only one there.
        var chosen = UIMigrateBonuses.inst.GetComponentsInChildren<UIStartBonus>();
        Assert.Equal(steps.itemType, Assert.Single(chosen).itemType);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game", 5));
    }

    [Fact]
    public void LivesAreBoughtWithCoinsOnly()
    {
        NewGame();
        OpenMap();
        var shop = UILifesShopPanel.current;
        GameSave.inst.AddLife(-2);
        shop.Show();
        shop.OnBuyClick();
        Engine.Run(0.5f);
        // The player starts with 5 lives, so after losing 2 there are 3. With no coins, buying
        // keeps them at 3 and shows the no-coins message.
        Assert.Equal(3, GameSave.inst.numLife);
        Assert.True(PanelManager.GetPanel("MsgNoCoins").visible);

        GameSave.inst.AddPrem(150);
        shop.OnBuyClick();
        Assert.Equal(4, GameSave.inst.numLife);
        shop.OnRefillClick();
        Assert.Equal(5, GameSave.inst.numLife);
        // One bought life costs 30 and the refill of the last one costs 100, so 150 - 30 - 100 =
        // 20 coins are left.
        Assert.Equal(150 - 30 - 100, GameSave.inst.numPrem);
    }

    [Fact]
    public void VideoGivesALifeOnlyWhenOneIsReady()
    {
        NewGame();
        OpenMap();
        var shop = UILifesShopPanel.current;
        GameSave.inst.AddLife(-1);
        shop.Show();
        Engine.Step(0.1f);
        // No video is ready, so the watch button does not take the press. One step after a video
        // becomes ready, it does.
        Assert.False(shop.watchVideoBtn.Click());

        ADManager.inst.videosReady = 1;
        Engine.Step(0.1f);
        Assert.True(shop.watchVideoBtn.Click());
        // Running one second past the video's length lets the reward be given.
        Engine.Run(ADManager.inst.videoLength + 1);
        Assert.Equal(5, GameSave.inst.numLife);
    }

    [Fact]
    public void CoinsShopOpensWithTheStorePacks()
    {
        NewGame();
        OpenMap();
        UIPlayerPanel.current.moneyPlusBtn.GetComponent<Button>().Click();
        Engine.Run(0.2f);
        var shop = UICoinsShopPanel.current.transform;
        Assert.True(UICoinsShopPanel.current.visible);
        Assert.Equal("550", shop.Find("pack1/jewels").GetComponent<Text>().text);
        Assert.Equal("$4.99", shop.Find("pack1/price").GetComponent<Text>().text);
    }

    [Fact]
    public void WinRewardFliesIntoTheMapCoins()
    {
        NewGame();
        var reward = UIMigrateRewardPanel.inst;
        // The flying reward is started before the map exists, and the coins are already in the
        // save. The map text shows 0 until the reward lands.
        reward.MoveFrom(reward.transform, "25");
        GameSave.inst.AddPrem(25);
        OpenMap();
        var money = UIPlayerPanel.current.moneyText;
        Engine.Run(0.3f);
        Assert.Equal("0", money.text);
        Assert.NotNull(UIPlayerPanel.current.transform.Find("reward(Clone)"));

        Engine.Run(2.5f);
        Assert.Equal("25", money.text);
        // When the flight ends, the text shows the 25 coins and the flying copy is gone.
        Assert.Null(UIPlayerPanel.current.transform.Find("reward(Clone)"));
    }

    [Fact]
    public void LicenceRefusesLevelsPastTheFreeOnes()
    {
        NewGame(Params.inst.freeLevels);
        Assert.True(LevelManager.inst.countLevels > Params.inst.freeLevels);
        OpenMap();
        // Index freeLevels is the first level past the free ones, and it is already unlocked
        // because every level before it is won.
        MapUI.current.SelectLevel(Params.inst.freeLevels, null);
        Engine.Run(0.5f);
        UIStartLevelPanel.current.OnPlayClick();
        Engine.Run(3);
        // Play is refused: the start panel stays open, the scene stays on the map and the full
        // version remains off.
        Assert.True(UIStartLevelPanel.current.visible);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.False(UnlockMobile.mobileIsFullVersion);
    }
}
