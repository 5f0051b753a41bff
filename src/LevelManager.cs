/*
 * Holds the list of levels that Unity's JsonUtility reads from the "Levels" text resource, and
 * which one is selected. LoadFromCash must run before selectLevelData is read: it replaces the
 * list and numbers each level by its position. LevelData keeps star thresholds and first-win
 * rewards as semicolon-separated strings, which its methods split and parse on every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's levels, loaded from the levels data file.
/// </summary>
[Serializable]
public class LevelManager
{
    public static LevelManager inst = new LevelManager();

    [Serializable]
    public class GarbageElemData
    {
        public float chance;
        public float randTwo = 0.5f;
        public float max_per = 0.3f;
        public float min_ch;
    }

    [Serializable]
    public class LevelData
    {
        [Serializable]
        public class ComplexityData { public int tryCount; }

        [Serializable]
        public class FieldData
        {
            public string specials = string.Empty;
            public List<string> cells = new List<string>();
            public List<string> flags = new List<string>();
        }

        [Serializable]
        public class SpecialData { public int chance = 5; }

        [Serializable]
        public class BugsData { public string types = string.Empty; }

        [Serializable]
        public class RequirementData { public string stat; public int need; }

        public int index;
        public int mode;
        public int colors = 5;
        public int steps = 20;
        public string starsScore = "1000;2000;3000";
        public string firstReward = string.Empty;
        public GarbageElemData garbage;
        public ComplexityData complexity = new ComplexityData();
        public FieldData field = new FieldData();
        public SpecialData special = new SpecialData();
        public BugsData bugs = new BugsData();
        public List<RequirementData> requirements = new List<RequirementData>();

        /// <summary>
        /// The reward for a win after completeCount earlier wins ("first;second;...").
        /// </summary>
        public int GetFirstRewardCount(int completeCount)
        {
            var rewards = firstReward.Split(';');
            // Out-of-range counts and empty entries give 0. For example, with firstReward "50;20",
            // completeCount 1 gives 20 and completeCount 2 gives 0. A non-numeric entry makes
            // int.Parse throw.
            return completeCount >= 0 && completeCount < rewards.Length && rewards[completeCount] != string.Empty ? int.Parse(rewards[completeCount]) : 0;
        }

        public int GetRequirementNeed(string stat)
        {
            var req = requirements.Find(r => r.stat == stat);
            return req != null ? req.need : 0;
        }

        public int GetScoreByStars(int stars)
        {
            var scores = starsScore.Split(';');
            // A star count above the number of thresholds is clamped to the last one. With
            // "1000;2000;3000", 5 stars gives 3000, 2 gives 2000, and 0 or less gives 0.
            return stars > 0 ? int.Parse(scores[Math.Min(stars, scores.Length) - 1]) : 0;
        }

        public int GetStarsByScore(int score)
        {
            // Counts the thresholds the score reaches, so the result runs from 0 to the number of
            // entries. With the default thresholds, a score of 2500 gives 2 stars.
            return Array.FindAll(starsScore.Split(';'), s => int.Parse(s) <= score).Length;
        }
    }

    public List<LevelData> levels = new List<LevelData>();
    public int selectLevel;

    public int countLevels { get { return levels.Count; } }

    public LevelData selectLevelData
    {
        // Gives null instead of throwing when selectLevel lies outside the loaded list, for
        // example before LoadFromCash has run.
        get { return selectLevel >= 0 && selectLevel < levels.Count ? levels[selectLevel] : null; }
    }

    public void LoadFromCash()
    {
        levels = JsonUtility.FromJson<LevelManager>(Resources.Load<TextAsset>("Levels").text).levels;
        for (int i = 0; i < levels.Count; i++)
            levels[i].index = i;
    }
}
