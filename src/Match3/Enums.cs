namespace Match3 {
    public enum BonusType {
        None,
        HLine,
        VLine,
        Bomb,
        Super
    }

    public enum CellFlag {
        None = 0,
        Hole = 1,
        Freeze = 2,
        Box = 4,
        Lock = 8,
        Snake = 16
    }

    /// <summary>
    /// Jewel types 0..6 are colours; Custom is the level mode's element, Super the colourless
    /// super bonus, Garbage1 and Garbage2 the garbage; Object never matches.
    /// </summary>
    public enum JewelType {
        Custom = 7,
        Super = 8,
        Garbage1 = 9,
        Garbage2 = 10,
        Object = 11
    }

    public enum MatchType {
        Normal,
        Bonus
    }
}
