/*
 * Judges the timing of received messages from the gaps between consecutive RX timestamps, in
 * milliseconds. It raises a Warning when the gaps scatter widely around their mean. It raises an
 * Info when the mean gap of the later half differs from the earlier half, reporting the change as
 * messages per second. Ten messages overall and ten RX messages are required, which yields at
 * least nine intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Monitors message frequency to detect irregular timing
    /// </summary>
    public class MessageFrequencyRule : RuleEvaluator
    {
        public override string RuleId => "FREQUENCY";
        public override string RuleName => "Message Frequency Analysis";
        public override string Description => "Monitors message rate for sudden changes";
        
        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 10)
                return detections;
            
            var rxMessages = messages.Where(m => m.Direction == "RX").ToList();
            
            if (rxMessages.Count < 10)
                return detections;
            
            // Calculate time intervals between messages
            var intervals = new List<double>();
            for (int i = 1; i < rxMessages.Count; i++)
            {
                // Intervals follow buffer order, so each value is the time from one RX message to
                // the next, skipping any TX messages in between.
                var interval = (rxMessages[i].Timestamp - rxMessages[i - 1].Timestamp).TotalMilliseconds;
                intervals.Add(interval);
            }
            
            if (intervals.Count == 0)
                return detections;
            
            // Calculate statistics
            double average = intervals.Average();
            double stdDev = CalculateStdDev(intervals, average);
            
            // Check for high variance (unstable timing)
            if (stdDev > average * 0.5 && average > 0)
            {
                // Warning when the population deviation exceeds half the mean gap. Alternating
                // gaps of 50 and 150 ms give mean 100 and deviation 50, which is not above 50,
                // whereas 20 and 180 ms (deviation 80) trigger it.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Warning",
                    Description = "Message timing is highly irregular",
                    Explanation = $"Average interval: {average:F0}ms, but timing varies significantly (±{stdDev:F0}ms). " +
                                 $"This suggests unstable communication or device processing issues.",
                    Confidence = 0.7,
                    Evidence = new Dictionary<string, object>
                    {
                        { "AverageIntervalMs", average },
                        { "StandardDeviationMs", stdDev },
                        { "MinIntervalMs", intervals.Min() },
                        { "MaxIntervalMs", intervals.Max() }
                    }
                });
            }
            
            // Check first half vs second half for sudden rate change
            int midpoint = intervals.Count / 2;
            // The midpoint splits the intervals with the extra one going to the second half, so
            // nine intervals split 4 and 5.
            var firstHalf = intervals.Take(midpoint).Average();
            var secondHalf = intervals.Skip(midpoint).Average();
            
            if (Math.Abs(firstHalf - secondHalf) > firstHalf * 0.5 && firstHalf > 0)
            {
                // Info when the second-half mean gap differs from the first by more than half of
                // the first. For example, 100 ms then 200 ms (difference 100 > 50) reports 10.0
                // msg/sec falling to 5.0 msg/sec, since rate is 1000 divided by the mean gap.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Info",
                    Description = "Message rate changed significantly",
                    Explanation = $"Rate changed from {1000 / firstHalf:F1} msg/sec to {1000 / secondHalf:F1} msg/sec. " +
                                 $"This may indicate device mode change or power fluctuation.",
                    Confidence = 0.65,
                    Evidence = new Dictionary<string, object>
                    {
                        { "FirstHalfRate", 1000 / firstHalf },
                        { "SecondHalfRate", 1000 / secondHalf }
                    }
                });
            }
            
            return detections;
        }
        
        /// <summary>
        /// Uses the same population formula as the length rule: it divides by the count and returns
        /// 0 for an empty list.
        /// </summary>
        private double CalculateStdDev(List<double> values, double average)
        {
            if (values.Count == 0)
                return 0;
            
            double sumSquaredDiff = values.Sum(v => Math.Pow(v - average, 2));
            return Math.Sqrt(sumSquaredDiff / values.Count);
        }
    }
}
