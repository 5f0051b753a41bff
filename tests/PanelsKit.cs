using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

static class Kit
{
    // The program started on the map; a new player unless restart (then the save on disk is read).
    public static void OpenMap(bool restart = false)
    {
        if (!restart) Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "panels-tests", Guid.NewGuid().ToString("N"));
        I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.languages[0];
        Host.Setup();
        LevelManager.inst.LoadFromCash();
        Engine.throwExceptions = true;
        SceneManager.LoadScene("Map");
        Engine.Run(0.5f);
    }

    // The panel opened by the map's button (or the button under the panel in front).
    public static T Open<T>(string button, Component from = null) where T : UIBasePanel
    {
        Click(from ?? MapUI.current, button);
        Engine.Run(0.5f);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static void Click(Component root, string path)
    {
        Assert.True(root.transform.Find(path).GetComponent<Button>().Click(), path);
        Engine.Step(0.1f);
    }

    public static bool Shown(Component root, string path)
    {
        return root.transform.Find(path).gameObject.activeInHierarchy;
    }

    public static string Text(Component root, string path)
    {
        return root.transform.Find(path).GetComponent<Text>().text;
    }
}
