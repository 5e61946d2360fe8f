namespace BB2Replayer.Replay.Types
{
    /// <summary>
    /// The RequestType of a board action result. Outcome 0, ChooseWhetherToReroll 1, ChooseCell 3
    /// and UseSkill 4 are the numbers the error messages give ("request 0", "requesttype 4");
    /// the code gives no numbers for the others, so they follow in declaration order.
    /// </summary>
    public enum ResultRequestType
    {
        Outcome = 0,
        ChooseWhetherToReroll = 1,
        ChooseCell = 3,
        UseSkill = 4,
        ChooseCell2,
        ChooseDiceOrRR,
        ChooseDiceNoRR
    }
}
