using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives across scenes and moves the game between them.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController inst { get; private set; }

    public static Assets assets { get { return inst ? inst.GetComponent<Assets>() : null; } }

    public static string currentSceneName { get { return SceneManager.GetActiveScene().name; } }

    public static bool IsGameScene { get { return currentSceneName == "Game"; } }

    public static DateTime timeNow { get { return DateTime.Now; } }

    void Awake()
    {
        inst = this;
        DontDestroyOnLoad(gameObject);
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
    }

    public static void Quit()
    {
        Application.Quit();
    }
}
