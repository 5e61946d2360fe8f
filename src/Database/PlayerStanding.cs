/*
 * Holds one player's name, team and touchdown count, and compares players so that higher touchdown
 * totals sort first.
 */
namespace BB2Replayer.Database
{
    public class PlayerStanding
    {
        public string Name { get; set; } = "no_name";
        public string Team { get; set; } = "no_team";
        public PlayerStanding(string _name) {
            this.Name = _name;
        }

        public int Touchdowns { get; set; }

        /// <summary>
        /// Returns -1 when this player has more touchdowns, which sorts a list in descending order;
        /// for example, 5 against 3 gives -1.
        /// </summary>
        public int CompareTD(PlayerStanding other) {
            if (Touchdowns > other.Touchdowns) return -1;
            if (Touchdowns < other.Touchdowns) return 1;
            return 0;
        }
    }
}
