// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics.CustomEvent): nothing is sent
// anywhere; the events are kept in memory (RecordedEvents, our own addition) for the tests.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform
    }

    public static class Analytics
    {
        /// <summary>One recorded custom event. Our own addition.</summary>
        public sealed class RecordedEvent
        {
            public string Name { get; internal set; }
            public IDictionary<string, object> Data { get; internal set; }
        }

        /// <summary>Every custom event sent so far, in order. Our own addition.</summary>
        public static readonly List<RecordedEvent> RecordedEvents = new List<RecordedEvent>();

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, new Dictionary<string, object>());
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            RecordedEvents.Add(new RecordedEvent { Name = customEventName, Data = new Dictionary<string, object>(eventData) });
            return AnalyticsResult.Ok;
        }
    }
}
