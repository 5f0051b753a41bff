using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives across scenes and moves the game between them; loads the save, keeps lives coming back,
/// writes the save at the end of a frame that changed it.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController inst { get; private set; }

    public static Assets assets { get { return inst ? inst.GetComponent<Assets>() : null; } }

    public static string currentSceneName { get { return SceneManager.GetActiveScene().name; } }

    public static bool IsGameScene { get { return currentSceneName == "Game"; } }

    // Whole seconds, so times counted from it stay exact to the millisecond.
    static DateTime _startTime = new DateTime(DateTime.Now.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond);

    /// <summary>
    /// The current time: the engine's clock counted from the program's start.
    /// </summary>
    public static DateTime timeNow { get { return _startTime.AddSeconds(Time.unscaledTime); } }

    void Awake()
    {
        inst = this;
        DontDestroyOnLoad(gameObject);
        GameSave.Load();
    }

    void Update()
    {
        GameSave.inst.UpdateLife();
        PanelManager.Update();
    }

    void LateUpdate()
    {
        GameSave.SaveIfDirty();
    }

    public static void GotoMap()
    {
        UILoadingPanel.inst.Load("Map");
    }

    public static void GotoGame()
    {
        UILoadingPanel.inst.Load("Game");
    }

    public static void GotoEndComics()
    {
        UILoadingPanel.inst.Load("ComicsEnd");
    }

    public static void ChangeLanguage()
    {
        var langs = I2.Loc.LocalizationManager.languages;
        var next = langs[(Array.IndexOf(langs, I2.Loc.LocalizationManager.CurrentLanguage) + 1) % langs.Length];
        I2.Loc.LocalizationManager.CurrentLanguage = next;
        GameSave.SetData("lang", next);
        Localization.RaiseChangeLanguage();
    }

    public static void Quit()
    {
        GameSave.SaveIfDirty();
        Application.Quit();
    }
}
