using System;
using Exp;

/// <summary>
/// The player's progress, kept in Exp.PlayerData and written to a file.
/// </summary>
public class GameSave
{
    public static GameSave inst = new GameSave();

    public class LevelResultData
    {
        public int tc;
        public int cc;
        public int st;
    }

    public int numLife { get { return PlayerData.GetInt("life", 5); } }
    public int numPrem { get { return PlayerData.GetInt("prem"); } }
    public int currentLevel { get { return PlayerData.GetInt("level"); } }
    public int newLevelIndex { get { return PlayerData.GetInt("new_level", -1); } }
    public bool isFullLife { get { return numLife >= 5; } }
    public bool canPlay { get { return numLife > 0 || IsUnlimitLife(); } }
    public double timeNextLife { get { return 0; } }
    public DateTime unlimTimeLife { get { return DateTime.MinValue; } }

    public bool canShowStartComics { get { return PlayerData.GetBool("comics", true); } set { PlayerData.SetBool("comics", value); } }
    public bool musicMute { get { return PlayerData.GetBool("music_mute"); } set { PlayerData.SetBool("music_mute", value); } }
    public bool sfxMute { get { return PlayerData.GetBool("sfx_mute"); } set { PlayerData.SetBool("sfx_mute", value); } }
    public bool fullScreen { get { return PlayerData.GetBool("full_screen"); } set { PlayerData.SetBool("full_screen", value); } }

    public static void DirtSave(float value)
    {
    }

    public static double GetRealTime()
    {
        return 0;
    }

    public bool IsUnlimitLife()
    {
        return false;
    }

    public void ActiveUnlime(int minutes)
    {
    }

    public void AddLife(int count)
    {
    }

    public void AddPrem(int count)
    {
    }

    public bool TrySpendPrem(int count)
    {
        return false;
    }

    public void CompleteLevel(int level, int score, float time, int stars, int moneyUsed)
    {
    }

    public void FailLevel(int level, int moneyUsed)
    {
    }

    public int GetLevelTryCount(int level)
    {
        return GetResultLevelData(level).tc;
    }

    public LevelResultData GetResultLevelData(int level)
    {
        return new LevelResultData();
    }

    public void ResetSave()
    {
    }

    public void Debug_SetCurrLevel(int level)
    {
    }

    public static void SetData(string key, bool value) { }
    public static void SetData(string key, int value) { }
    public static void SetData(string key, string value) { }
    public static bool GetData(string key, bool defVal) { return defVal; }
    public static int GetData(string key, int defVal) { return defVal; }
    public static string GetData(string key, string defVal) { return defVal; }
}
