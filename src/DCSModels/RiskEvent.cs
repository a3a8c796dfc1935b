/*
 * Internal record of one event as three strings, initiator, target and event type, filled by the
 * internal constructor.
 */
namespace CommonLib.DCSModels
{
    public class RiskEvent
    {
        internal string initiator { get; set; }
        internal string target { get; set; }
        internal string eventType { get; set; }

        internal RiskEvent(string initiatorIn, string targetIn, string eventTypeIn)
        {
            initiator = initiatorIn;
            target = targetIn;
            eventType = eventTypeIn;
        }
    }
}
