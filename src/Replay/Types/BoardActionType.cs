/*
 * Gives each numeric ActionType of a board action a named member; the members whose names run
 * words together also carry a Label with the text to show. The values run from 0 in declaration
 * order, with one break at BlitzBlock and MultipleBlock, so inserting or moving a member shifts
 * the value of every member after it.
 */
using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The ActionType of a RulesEventBoardAction. The code gives no numbers for these, so the
    /// members are numbered in declaration order from 0. BlitzBlock is another name for Blitz:
    /// the two are one action.
    /// </summary>
    public enum BoardActionType
    {
        Move,
        Block,
        Blitz,
        /// <summary>
        /// BlitzBlock is given the value of Blitz, so it is 2 as well: a raw 2 matches both names,
        /// and the enum has one fewer distinct value than it has members.
        /// </summary>
        [Label("Blitz Block")]
        BlitzBlock = Blitz,
        /// <summary>
        /// This is set to 4 explicitly, while counting on from BlitzBlock's 2 would give 3, so no
        /// member has the value 3. Each later member counts on from here, so Stab is 5, Pass is 7
        /// and BombAdjacentHit is 45.
        /// </summary>
        [Label("Multiple Block")]
        MultipleBlock = 4,
        Stab,
        [Label("Multiple Block Stab")]
        MultipleBlockStab,
        Pass,
        [Label("Hand-off")]
        HandOff,
        Foul,
        [Label("Knock Down")]
        KnockDown,
        [Label("Kick-off")]
        KickOff,
        Bounce,
        Catch,
        [Label("Pick Up Ball")]
        PickUpBall,
        [Label("Touchdown")]
        TouchDown,
        [Label("Activate Player")]
        ActivatePlayer,
        [Label("Stunned to Prone")]
        StunnedToProne,
        [Label("KO Recovery")]
        KORecovery,
        Referee,
        Weather,
        [Label("Number of Fans")]
        NumberOfFans,
        [Label("Sweltering Heat")]
        SwelteringHeat,
        [Label("Nega-trait")]
        NegaTrait,
        Leap,
        [Label("Pass Block")]
        PassBlock,
        Shadowing,
        [Label("Dodge from Diving Tackle")]
        DodgeFromDivingTackle,
        [Label("Hypnotic Gaze")]
        HypnoticGaze,
        [Label("Always Hungry Squirm Free")]
        AlwaysHungrySquirmFree,
        [Label("Right Stuff Landing")]
        RightStuffLanding,
        [Label("Right Stuff Landing on Another Player")]
        RightStuffLandingOnAnotherPlayer,
        [Label("Move Player under Ball")]
        MovePlayerUnderBall,
        [Label("Ball & Chain")]
        BallAndChain,
        [Label("Ball & Chain Move")]
        BallAndChainMove,
        Feed,
        [Label("Halfling Master Chef")]
        HalflingMasterChef,
        Fireball,
        [Label("Fireball Hit")]
        FireballHit,
        [Label("Lightning Bolt")]
        LightningBolt,
        [Label("Throw a Bomb")]
        ThrowABomb,
        [Label("Bomb Re-throw")]
        BombReThrow,
        [Label("Bomb Scatter")]
        BombScatter,
        [Label("Bomb Catch")]
        BombCatch,
        [Label("Bomb Direct Hit")]
        BombDirectHit,
        [Label("Bomb Adjacent Hit")]
        BombAdjacentHit
    }
}
