/*
 * Groups two enum types, VictoryType and EventType, which declare no members.
 */
namespace CommonLib.DCSModels
{
    public class LogEvent
    {
        public enum VictoryType { }
        public enum EventType { }
    }
}
