using BB2Replayer.UI;
using BB2Replayer.Utils;
using BB2Replayer.Database.Types;
using System.Collections.Generic;


namespace BB2Replayer.Replay.EventEntries
{
    /// <summary>
    /// One dice-luck record attached to an event entry. Building it registers it on its parent.
    /// </summary>
    public class LuckEvent
    {
        public LuckEvent(EventEntry parentEvent, int luckEventId, LuckType type)
        {
            this.ParentEvent = parentEvent;
            this.LuckEventId = luckEventId;
            this.Type = type;

            // The parent holds a single LuckEvent, so creating a second one for the same entry
            // replaces the first.
            parentEvent.LuckEvent = this;

            Text = type.ToString();
            Description = "";

            // The type is copied once here. A later change to the parent's Type does not reach
            // this object.
            this.EventType = parentEvent.Type;
        }

        public EventType EventType { get; private set; }

        /// <summary>
        /// The result of the action
        /// </summary>
        public BoardActionResult Res { get; set; }

        public List<int> Dices { get; set; } = new List<int>();

        /// <summary>
        /// The dice type 
        /// </summary>
        public Types.DiceType DiceType { get; set; }

        public int LuckEventId { get; private set; }

        public LuckType Type { get; private set; }

        public EventEntry ParentEvent { get; private set; }

        /// <summary>
        /// There are always two slots unless the array is replaced.
        /// </summary>
        public double[] Modifiers { get; set; } = new double[2];

        public string Text { get; set; } = "ERROR: Uninitialized Text";

        /// <summary>
        /// There can be more information for the description than is present in the replay text, this allows it
        /// We still use "Text" for log viewer
        /// </summary>
        public string Description { get; set; } = "ERROR: Uninitialized Description";

        /// <summary>
        /// Values are keyed by luck type paired with an integer.
        /// </summary>
        public Dictionary<(LuckType, int), double> Aggregators { get; set; } = new Dictionary<(LuckType, int), double>();

        public void Log(Logger logger)
        {
            logger.Log("EventID: " + this.ParentEvent.EventId.ToString(), LogEntryType.Normal);
            logger.Log("LuckEventID: " + this.LuckEventId.ToString(), LogEntryType.Normal);
            logger.Log("LuckType: " + this.Type.GetLabel(), LogEntryType.Normal);
            logger.Log("Text: " + this.Text, LogEntryType.Normal);
            logger.Log("Description: " + this.Description, LogEntryType.Normal);
        }
    }

    

    public class DiceModifier
    {
        /// <summary>
        /// The cell condition
        /// </summary>
        public Vec2i Cell { get; set; } = new Vec2i(0, 0);

        /// <summary>
        /// The skill condition
        /// </summary>
        public int Skill { get; set; }

        /// <summary>
        /// The type of the modifier
        /// </summary>
        public Types.DiceModifierType Type { get; set; }

        /// <summary>
        /// The value added to the throw 
        /// </summary>
        public int Value { get; set; }
    }

    public class SkillInfo
    {
        public Database.Types.SkillType SkillId { get; set; }
        public int PlayerId { get; set; }
    }

    public class CoachChoices
    {
        public List<Vec2i> ListCells { get; set; } = new List<Vec2i>();

        public List<int> ListDices { get; set; } = new List<int>();

        public List<SkillInfo> ListSkills { get; set; } = new List<SkillInfo>();

        public int Reroll { get; set; }

        public int ConcernedTeam { get; set; }
    }

    /// <summary>
    /// The class where each field <br/>
    /// is a result represents the log entry under <br/>
    ///  an EventBoardAction log entry
    /// </summary>
    public class BoardActionResult
    {
        /// <summary>
        /// ResultIndex is the parent's result count at construction time. It equals this result's
        /// position only if the result is added to parent.results right afterwards. For example,
        /// with two existing results the index is 2.
        /// </summary>
        public BoardActionResult(EventBoardAction eventBoardAction)
        {
            Parent = eventBoardAction;
            ResultIndex = Parent.results.Count;
        }

        public EventBoardAction Parent { get; set; }

        /// <summary>
        /// For a roll such as "3+ to Dodge",<br/>
        /// whether this requirement was met
        /// </summary>
        public Types.RollStatusType RollStatus { get; set; }

        /// <summary>
        /// The requirement to beat
        /// </summary>
        public int Requirement { get; set; }

        public int IsOrderCompleted { get; set; }

        /// <summary>
        /// The -1 default is always overwritten by the constructor.
        /// </summary>
        public int ResultIndex { get; private set; } = -1;

        public int ResultType { get; set; }

        public Types.RollType RollType { get; set; }

        public int SubResultType { get; set; }

        public Types.ResultRequestType RequestType { get; set; }

        public List<DiceModifier> ListModifiers { get; set; } = new List<DiceModifier>();

        public PushbackEntry Push { get; set; }

        public CoachChoices CoachChoices = new CoachChoices();
    }
} // end of namespace
