/*
 * Holds plain display values for one player: id, name, team, type, shirt number, characteristics,
 * star player points, level, and skills and injuries as strings. It has no logic and is not
 * serialized; callers fill every field.
 */
namespace BB2Replayer.Database.Reports
{
    public class PlayerStatus
    {
        public PlayerStatus(int _Id)
        {
            Id = _Id;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Team { get; set; }
        public string Type { get; set; }
        public int ShirtNr { get; set; }
        public int MA { get; set; }
        public int ST { get; set; }
        public int AG { get; set; }
        public int AV { get; set; }
        public int SPP { get; set; }
        public int Level { get; set; }
        public string Skills { get; set; }
        public string Injuries { get; set; }
    }
}
