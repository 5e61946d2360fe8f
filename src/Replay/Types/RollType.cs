/*
 * Gives each numeric RollType of a board action result a named member; the members with multi-word
 * names carry a Label for display. Apart from None at 0, every value follows from declaration
 * order, so inserting or reordering a member shifts the values of all members after it.
 */
using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The RollType of a board action result. None is 0, the value of a result without a roll;
    /// the code gives no other numbers, so the rest follow in declaration order.
    /// </summary>
    public enum RollType
    {
        None = 0,
        /// <summary>
        /// GFI is 1 and the values count on from here: Casualty is 8, Bribe is 16, Stab is 36 and
        /// GentleGustOfWind, the last member, is 52.
        /// </summary>
        [Label("Going For It")]
        GFI,
        Dodge,
        [Label("Armour Break")]
        ArmourBreak,
        Injury,
        /// <summary>
        /// RollType.Block is 5, while BoardActionType.Block is 1. The names Block, Shadowing, Stab
        /// and BallAndChain occur in both enums with different numbers, so one cannot be cast into
        /// the other.
        /// </summary>
        Block,
        [Label("Multiple Block")]
        MultipleBlock,
        [Label("Stand Up with Low MA")]
        StandUpWithLowMA,
        Casualty,
        Scatter,
        [Label("Throw-in")]
        ThrowIn,
        Touchback,
        Throw,
        [Label("Push Back")]
        PushBack,
        [Label("Follow Up")]
        FollowUp,
        [Label("Referee Foul Check")]
        RefereeFoulCheck,
        Bribe,
        Intercept,
        [Label("Bone Head")]
        BoneHead,
        [Label("Really Stupid")]
        ReallyStupid,
        [Label("Wild Animal")]
        WildAnimal,
        Loner,
        [Label("Take Root")]
        TakeRoot,
        [Label("Blood Lust")]
        BloodLust,
        Pro,
        Regeneration,
        [Label("Raise the Dead")]
        RaiseTheDead,
        [Label("Always Hungry")]
        AlwaysHungry,
        Animosity,
        Dauntless,
        [Label("Safe Throw")]
        SafeThrow,
        [Label("Hail Mary Pass")]
        HailMaryPass,
        [Label("Throw Team-Mate")]
        ThrowTeamMate,
        [Label("Throw Team-Mate Scatter")]
        ThrowTeamMateScatter,
        [Label("Jump Up Block")]
        JumpUpBlock,
        Shadowing,
        Stab,
        [Label("Foul Appearance")]
        FoulAppearance,
        Tentacles,
        Chainsaw,
        [Label("Chainsaw Armour Break")]
        ChainsawArmourBreak,
        [Label("Ball & Chain")]
        BallAndChain,
        [Label("Diving Tackle Used")]
        DivingTackleUsed,
        [Label("Stand Firm")]
        StandFirm,
        [Label("Stand Firm Chain Push")]
        StandFirmChainPush,
        Juggernaut,
        [Label("Both Down Block")]
        BothDownBlock,
        [Label("Stumble Dodge")]
        StumbleDodge,
        /// <summary>
        /// PilingOnArmour (48) and PilingOnInjury (49) are separate roll types, so a Piling On
        /// re-roll is told apart by which of the two rolls it follows.
        /// </summary>
        [Label("Piling On Armour")]
        PilingOnArmour,
        [Label("Piling On Injury")]
        PilingOnInjury,
        [Label("Spiked Armour")]
        SpikedArmour,
        [Label("Spiked Injury")]
        SpikedInjury,
        [Label("Gentle Gust of Wind")]
        GentleGustOfWind
    }
}
