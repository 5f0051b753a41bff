/*
 * Keeps the player's numeric progress in PlayerData under string keys: lives, premium currency,
 * level, and per-level tries, completions and stars. String values such as times and language go
 * in a private dictionary, and both stores are written to one tab-separated file. Load rebuilds
 * both stores from the file and runs Init, and GameController's LateUpdate calls SaveIfDirty every
 * frame. Times are stored as DateTime tick strings: "life_time" drives the life refill timer, and
 * "unlim_time" ends unlimited lives, which let play go on with no lives left.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Exp;
using UnityEngine;

/// <summary>
/// The player's progress, kept in Exp.PlayerData (strings beside it) and written to a file.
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

    static bool _dirty;
    static Dictionary<string, string> _strings = new Dictionary<string, string>();

    static string path { get { return Path.Combine(Application.persistentDataPath, "save.txt"); } }

    public int numLife { get { return PlayerData.GetInt("life", Params.inst.maxLife); } }
    public int numPrem { get { return PlayerData.GetInt("prem"); } }
    public int currentLevel { get { return PlayerData.GetInt("level"); } }
    public int newLevelIndex { get { return PlayerData.GetInt("new_level", -1); } set { PlayerData.SetFloat("new_level", value); } }
    public bool isFullLife { get { return numLife >= Params.inst.maxLife; } }
    public bool canPlay { get { return numLife > 0 || IsUnlimitLife(); } }
    /// <summary>
    /// This is the tick value in milliseconds, and 0 at full lives; GetRealTime uses the same unit.
    /// </summary>
    public double timeNextLife { get { return isFullLife ? 0 : GetTime("life_time").Ticks / 10000d; } }
    public DateTime unlimTimeLife { get { return GetTime("unlim_time"); } }

    public bool canShowStartComics { get { return PlayerData.GetBool("comics", true); } set { PlayerData.SetBool("comics", value); } }
    public bool musicMute { get { return PlayerData.GetBool("music_mute"); } set { PlayerData.SetBool("music_mute", value); } }
    public bool sfxMute { get { return PlayerData.GetBool("sfx_mute"); } set { PlayerData.SetBool("sfx_mute", value); } }
    public bool fullScreen
    {
        get { return PlayerData.GetBool("full_screen"); }
        set { PlayerData.SetBool("full_screen", value); UISettingsPanel.sToggleFullscreen(value); }
    }

    public static void DirtSave(float value)
    {
        _dirty = true;
    }

    /// <summary>
    /// Writes the save if something changed since the last write.
    /// </summary>
    public static void SaveIfDirty()
    {
        GameStatistic.inst.Save();
        // GameStatistic.inst.Save runs on every call, even when nothing is written.
        if (!_dirty) return;
        // Numbers use the round-trip format in the invariant culture so Load parses them back
        // unchanged, and string entries get a "$" before their key.
        var lines = PlayerData.GetAllData().Select(p => p.Key + "\t" + p.Value.ToString("R", CultureInfo.InvariantCulture))
            .Concat(_strings.Select(p => "$" + p.Key + "\t" + p.Value));
        File.WriteAllLines(path, lines);
        _dirty = false;
    }

    /// <summary>
    /// Replaces everything with what the file holds (nothing when there is no file).
    /// </summary>
    public static void Load()
    {
        PlayerData.Clear();
        _strings.Clear();
        if (File.Exists(path))
        {
            foreach (var line in File.ReadAllLines(path))
            {
                var cells = line.Split('\t');
                // Each line is a key, a tab and a value; a "$" key fills the string store without
                // its prefix.
                if (cells[0].StartsWith("$")) _strings[cells[0].Substring(1)] = cells[1];
                else PlayerData.SetFloat(cells[0], float.Parse(cells[1], CultureInfo.InvariantCulture));
            }
        }
        // Init runs before the flag is cleared, so the time it writes through UpdateLife does not
        // force a save by itself.
        inst.Init();
        _dirty = false;
    }

    void Init()
    {
        // Keys made before any listener registers on them (an unknown key would read -1).
        PlayerData.GetInt("life", Params.inst.maxLife);
        PlayerData.GetInt("prem");
        PlayerData.GetInt("level");
        GameStatistic.inst.Load();
        // none saved: the first language
        I2.Loc.LocalizationManager.CurrentLanguage = GetData("lang", string.Empty);
        UISettingsPanel.sToggleFullscreen(fullScreen);
        UpdateLife();
    }

    public static double GetRealTime()
    {
        return GameController.timeNow.Ticks / 10000d;
    }

    static DateTime GetTime(string key)
    {
        // A missing key reads as 0 ticks, which is DateTime.MinValue, the value UpdateLife treats
        // as no timer running.
        return new DateTime(long.Parse(GetData(key, "0")));
    }

    static void SetTime(string key, DateTime time)
    {
        SetData(key, time.Ticks.ToString());
    }

    /// <summary>
    /// Gives back the lives whose interval has passed and starts the timer of the next one.
    /// </summary>
    public void UpdateLife()
    {
        var now = GameController.timeNow;
        // At full lives the timer is cleared, so the next lost life starts a fresh interval.
        if (isFullLife)
        {
            SetTime("life_time", DateTime.MinValue);
            return;
        }
        var next = GetTime("life_time");
        var interval = TimeSpan.FromMinutes(Params.inst.lifeRestoreMinutes);
        if (next == DateTime.MinValue) next = now + interval;
        int n = 0;
        // Each passed interval adds one life, up to the max. With a 30 minute interval, 2 of 5
        // lives, next at minute 0 and now at minute 65, n ends at 3 and next at minute 90.
        for (; next <= now && numLife + n < Params.inst.maxLife; n++) next += interval;
        SetTime("life_time", next);
        // AddLife calls UpdateLife again. If lives are now full, that clears the timer; otherwise
        // next is already past now and n stays 0.
        if (n > 0) AddLife(n);
    }

    public bool IsUnlimitLife()
    {
        return GameController.timeNow < unlimTimeLife;
    }

    public void ActiveUnlime(int minutes)
    {
        // Time still left on unlimited lives is extended, not restarted: 10 minutes left plus 60
        // ends 70 minutes from now.
        var from = IsUnlimitLife() ? unlimTimeLife : GameController.timeNow;
        SetTime("unlim_time", from.AddMinutes(minutes));
    }

    public void AddLife(int count)
    {
        PlayerData.SetFloat("life", Math.Min(numLife + count, Params.inst.maxLife));
        UpdateLife();
    }

    public void AddPrem(int count)
    {
        PlayerData.SetFloat("prem", numPrem + count);
    }

    public bool TrySpendPrem(int count)
    {
        if (numPrem < count) return false;
        PlayerData.SetFloat("prem", numPrem - count);
        GameStatistic.SendVar(StatID.MoneyUsed, count);
        return true;
    }

    /// <summary>
    /// Keeps the best stars; the first completion of the current level opens the next one.
    /// </summary>
    public void CompleteLevel(int level, int score, float time, int stars, int moneyUsed)
    {
        // r is read before the writes, so r.cc counts earlier completions and picks the first-time
        // reward.
        var r = GetResultLevelData(level);
        PlayerData.SetFloat("st_" + level, Math.Max(r.st, stars));
        PlayerData.SetFloat("cc_" + level, r.cc + 1);
        var data = LevelManager.inst.selectLevelData;
        if (data != null && data.index == level) AddPrem(data.GetFirstRewardCount(r.cc));
        // Only the first completion of the furthest open level moves currentLevel; replaying an
        // older level leaves it as it is.
        if (r.cc == 0 && level == currentLevel)
        {
            PlayerData.SetFloat("level", level + 1);
            newLevelIndex = level + 1;
        }
    }

    public void FailLevel(int level, int moneyUsed)
    {
        PlayerData.SetFloat("tc_" + level, GetResultLevelData(level).tc + 1);
        // Unlimited lives protect the life count, but the try count still grows. UpdateLife starts
        // the refill timer once lives drop below the max.
        if (!IsUnlimitLife()) PlayerData.SetFloat("life", Math.Max(numLife - 1, 0));
        UpdateLife();
    }

    public int GetLevelTryCount(int level)
    {
        return GetResultLevelData(level).tc;
    }

    public LevelResultData GetResultLevelData(int level)
    {
        return new LevelResultData
        {
            tc = PlayerData.GetInt("tc_" + level),
            cc = PlayerData.GetInt("cc_" + level),
            st = PlayerData.GetInt("st_" + level)
        };
    }

    public void ResetSave()
    {
        PlayerData.Clear();
        _strings.Clear();
        Init();
        // Forcing the flag writes the cleared state to the file right away.
        _dirty = true;
        SaveIfDirty();
    }

    // level as shown, from 1
    public void Debug_SetCurrLevel(int level)
    {
        // Shown level 5 is stored as 4.
        PlayerData.SetFloat("level", level - 1);
    }

    public static void SetData(string key, bool value) { PlayerData.SetBool(key, value); }
    public static void SetData(string key, int value) { PlayerData.SetFloat(key, value); }
    public static void SetData(string key, string value)
    {
        // An unchanged value leaves the dirty flag alone, so writing the same string again causes
        // no file write.
        if (GetData(key, null) == value) return;
        _strings[key] = value;
        _dirty = true;
    }
    public static bool GetData(string key, bool defVal) { return PlayerData.GetBool(key, defVal); }
    public static int GetData(string key, int defVal) { return PlayerData.GetInt(key, defVal); }

    public static string GetData(string key, string defVal)
    {
        string res;
        return _strings.TryGetValue(key, out res) ? res : defVal;
    }
}
