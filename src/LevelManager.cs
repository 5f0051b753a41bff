using System;
using System.Collections.Generic;

/// <summary>
/// The game's levels, loaded from the levels data file.
/// </summary>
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
        public class FieldData { public string specials = string.Empty; }

        [Serializable]
        public class SpecialData { public int chance = 5; }

        [Serializable]
        public class BugsData { public string types = string.Empty; }

        [Serializable]
        public class RequirementData { public string stat; public int need; }

        public int index;
        public int mode;
        public string starsScore = "1000;2000;3000";
        public ComplexityData complexity = new ComplexityData();
        public FieldData field = new FieldData();
        public SpecialData special = new SpecialData();
        public BugsData bugs = new BugsData();
        public List<RequirementData> requirements = new List<RequirementData>();

        public int GetFirstRewardCount(int completeCount)
        {
            return 0;
        }

        public int GetRequirementNeed(string stat)
        {
            var req = requirements.Find(r => r.stat == stat);
            return req != null ? req.need : 0;
        }

        public int GetScoreByStars(int stars)
        {
            return 0;
        }

        public int GetStarsByScore(int score)
        {
            return 0;
        }
    }

    public List<LevelData> levels = new List<LevelData>();
    public int selectLevel;

    public int countLevels { get { return levels.Count; } }

    public LevelData selectLevelData
    {
        get { return selectLevel >= 0 && selectLevel < levels.Count ? levels[selectLevel] : null; }
    }

    public void LoadFromCash()
    {
    }
}
