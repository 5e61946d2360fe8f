using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The RollStatus of a board action result. NoReRollUsed is 0, the value of a result without
    /// the element, which EventBoardAction.GetRerollString leaves unmarked; the code gives no
    /// other numbers, so the rest follow in declaration order.
    /// </summary>
    public enum RollStatusType
    {
        NoReRollUsed = 0,
        [Label("Not re-rolled")]
        NotReRolled,
        [Label("Team re-roll")]
        TeamReRolled,
        [Label("Re-rolled with skill")]
        ReRolledWithSkill,
        [Label("Re-rolled with skill")]
        ReRolledWithSkill2,
        [Label("Not re-rolled with skill")]
        NotReRolledWithSkill,
        Final
    }
}
