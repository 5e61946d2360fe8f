/*
 * Names each kick-off table result and attaches two texts to it: a title through Label and a
 * one-sentence rule through System.ComponentModel's Description. Each member's value equals the
 * 2D6 total that produces it, so a total converts to its result by a plain cast; a total of 7, for
 * example, becomes ChangingWeather.
 */
using static BB2Replayer.Utils.Extensions;
using System.ComponentModel;

namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// A kick-off table result, valued by its 2D6 sum (2-12). Unknown is 0, an event never
    /// filled in.
    /// </summary>
    public enum KickOffTableType
    {
        /// <summary>
        /// No member has the value 1, because two dice never total less than 2. A value cast from
        /// 1, or from anything above 12, is not a defined member.
        /// </summary>
        Unknown = 0,
        [Label("Get the Ref")]
        [Description("The fans deal with the referee, so each team gets a free bribe for this match.")]
        GetTheRef = 2,
        [Label("Riot")]
        [Description("Trouble in the stands moves the turn marker of both teams one turn forward or back.")]
        Riot = 3,
        [Label("Perfect Defence")]
        [Description("The kicking team may reorganise its players into a new legal set-up.")]
        PerfectDefence = 4,
        [Label("High Kick")]
        [Description("The ball goes high, so one open receiving player may move to where it will land.")]
        HighKick = 5,
        [Label("Cheering Fans")]
        [Description("Each team rolls a D3 plus FAME plus cheerleaders; the higher roll wins a re-roll for the half, both on a tie.")]
        CheeringFans = 6,
        [Label("Changing Weather")]
        [Description("The weather is rolled again on the weather table.")]
        ChangingWeather = 7,
        [Label("Brilliant Coaching")]
        [Description("Each team rolls a D3 plus FAME plus assistant coaches; the higher roll wins a re-roll for the half, both on a tie.")]
        BrilliantCoaching = 8,
        [Label("Quick Snap!")]
        [Description("The receiving team moves early: each of its players may step one square.")]
        QuickSnap = 9,
        /// <summary>
        /// This Blitz is 10 and has no link to BoardActionType.Blitz, which is 2, so the two must
        /// never be cast into each other.
        /// </summary>
        [Label("Blitz!")]
        [Description("The kicking team gets a free turn before the ball lands.")]
        Blitz = 10,
        [Label("Throw a Rock")]
        [Description("Each team rolls a D6 plus FAME; the loser's fans hit a random opposing player with a rock.")]
        ThrowARock = 11,
        [Label("Pitch Invasion")]
        [Description("Fans storm the pitch: each player rolls a D6 plus the opposing FAME and is stunned on 6 or more.")]
        PitchInvasion = 12
    }
}
