/*
 * Plain record of hit, kill and shotings counters for one id and LogEvent.EventType. The
 * constructor and all members are internal, so only code in the same assembly can create or read
 * it.
 */
namespace CommonLib.DCSModels
{
    public class Offence
    {
        internal string id { get; set; }
        internal LogEvent.EventType type { get; set; }
        internal int hits { get; set; }
        internal int kills { get; set; }
        internal int shotings { get; set; }

        internal Offence(string idIn, LogEvent.EventType typeIn, int hitsIn, int killsIn, int shotingsIn)
        {
            id = idIn;
            type = typeIn;
            hits = hitsIn;
            kills = killsIn;
            shotings = shotingsIn;
        }
    }
}
