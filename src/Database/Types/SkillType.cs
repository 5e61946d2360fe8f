using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Database.Types
{
    /// <summary>
    /// Replays store the game's own skill code, cast to this enum. The code gives two codes:
    /// LuckParser treats skill modifiers 27 and 13 as the ones BlockPlayerInstance accounts for,
    /// that is Mighty Blow and Dirty Player, in that order. Nothing gives the others, so they are
    /// numbered in order from 1. None is 0, the value of an entry read without SkillId.
    /// </summary>
    public enum SkillType
    {
        [Label("None")]
        [ShortLabel("None")]
        None = 0,
        [Label("Block")]
        [ShortLabel("Bl")]
        Block = 1,
        [Label("Dodge")]
        [ShortLabel("Dg")]
        Dodge = 2,
        [Label("Fend")]
        [ShortLabel("Fe")]
        Fend = 3,
        [Label("Pass")]
        [ShortLabel("Pa")]
        Pass = 4,
        [Label("Piling On")]
        [ShortLabel("PO")]
        PilingOn = 5,
        [Label("Stunty")]
        [ShortLabel("Stu")]
        Stunty = 6,
        [Label("Sure Feet")]
        [ShortLabel("SF")]
        SureFeet = 7,
        [Label("Sure Hands")]
        [ShortLabel("SH")]
        SureHands = 8,
        [Label("Tackle")]
        [ShortLabel("Ta")]
        Tackle = 9,
        [Label("Thick Skull")]
        [ShortLabel("TS")]
        ThickSkull = 10,
        [Label("Wrestle")]
        [ShortLabel("Wr")]
        Wrestle = 11,
        [Label("Dirty Player")]
        [ShortLabel("DP")]
        DirtyPlayer = 13,
        [Label("Mighty Blow")]
        [ShortLabel("MB")]
        MightyBlow = 27
    }
}
