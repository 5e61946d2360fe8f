namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The Type of a dice modifier. The code gives no numbers, so the members are numbered in
    /// declaration order from 0.
    /// </summary>
    public enum DiceModifierType
    {
        SkillModifier,
        MightyBlowInjury
    }
}
