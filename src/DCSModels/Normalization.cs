/*
 * Plain data holder pairing an original and a modified name with an optional LogEvent.VictoryType
 * and one of four match kinds: ends, starts, exact or contains.
 */
namespace CommonLib.DCSModels
{
    public class Normalization
    {
        public enum NormalizationType { ends, starts, exact, contains }
        public string originalName { get; set; }
        public string modifiedName { get; set; }
        public LogEvent.VictoryType? victoryType { get; set; }
        public NormalizationType normalizationType { get; set; }
    }
}
