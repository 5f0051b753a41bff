using UnityEngine;

/// <summary>
/// Builds in code what Unity would load from scenes and prefabs, with blank placeholder art,
/// and registers the scenes the game loads.
/// </summary>
public static partial class Host
{
    public static void Setup()
    {
        // A level still running is left as the game would, so it lets go of the shared statistics.
        if (Level.current) UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        // A program's start: fresh tuning values, the levels not loaded yet.
        Params.inst = new Params();
        LevelManager.inst = new LevelManager();
        ADManager.inst = new ADManager();
        Engine.Reset();
        Engine.RegisterScene("Preloader", () => BuildPreloader());
        Engine.RegisterScene("Map", () => BuildMap());
        Engine.RegisterScene("Game", () => BuildGame());
        foreach (var empty in new[] { "ComicsStart", "ComicsEnd", "MainMenu" })
            Engine.RegisterScene(empty, () => { });
        BuildPersistent();
        BuildCommonPanels();
    }

    static partial void BuildPersistent();
    static partial void BuildPreloader();
    static partial void BuildMap();
    static partial void BuildGame();
    // the online services, and MsgNoCoins on a canvas that lives across scenes
    static partial void BuildCommonPanels();
    // the level modes' screen parts (UIPyramid, UISfinksLogic, UIRockLogic, UITotemLogic,
    // UIIndiaManLogic) and the boosters' drag and drop, under the game's canvas
    static partial void BuildModeParts(Transform gameCanvas);
    // the map's messages, roulette, tasks, settings, social, feedback and support panels
    static partial void BuildMapPanels(Transform map);
}
