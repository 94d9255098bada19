/*
 * Judges the rhythm of received traffic from the gaps between consecutive RX message timestamps,
 * taken in list order. It applies the usual ten-message minimum but, unlike the other rules here,
 * also keeps RX messages with empty payloads. Two independent checks read the same interval list.
 * One looks for bursts of closely spaced messages and the other for a steady period around the
 * median gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects timing anomalies like irregular intervals or burst patterns
    /// </summary>
    public class TimingAnomalyRule : RuleEvaluator
    {
        public override string RuleId => "TIMING";
        public override string RuleName => "Timing Anomaly Detection";
        public override string Description => "Detects unusual timing patterns in communication";

        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 10)
                return detections;

            var rxMessages = messages.Where(m => m.Direction == "RX").ToList();
            
            if (rxMessages.Count < 10)
                return detections;

            // Calculate inter-message intervals
            var intervals = new List<double>();
            // N messages give N - 1 intervals in milliseconds, so past the guard at least nine
            // exist.
            for (int i = 1; i < rxMessages.Count; i++)
            {
                var interval = (rxMessages[i].Timestamp - rxMessages[i - 1].Timestamp).TotalMilliseconds;
                intervals.Add(interval);
            }

            // Detect burst patterns (many messages very quickly)
            int burstCount = intervals.Count(i => i < 10); // Less than 10ms apart
            // With 10 intervals, 4 or more gaps under 10 ms are needed, because 3 is not above
            // 3.0.
            if (burstCount > intervals.Count * 0.3)
            {
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Info",
                    Description = "Detected burst transmission pattern",
                    Explanation = $"{burstCount} messages arrived in rapid succession (<10ms apart). " +
                        "This is normal for some protocols but may indicate buffer dumping.",
                    Confidence = 0.65,
                    Evidence = new Dictionary<string, object>
                    {
                        { "BurstMessageCount", burstCount },
                        { "TotalIntervals", intervals.Count }
                    }
                });
            }

            // Detect periodic patterns
            var sortedIntervals = intervals.OrderBy(i => i).ToList();
            // For an even count this picks the upper of the two middle values rather than an
            // average. With 10 intervals it takes the sixth smallest.
            var medianInterval = sortedIntervals[sortedIntervals.Count / 2];
            
            // An interval is periodic when it lies strictly within 10% of the median, so a 100 ms
            // median accepts gaps between 90 and 110 ms, exclusive. A zero median leaves no
            // tolerance, and then no interval qualifies.
            var periodicCount = intervals.Count(i => Math.Abs(i - medianInterval) < medianInterval * 0.1);
            
            if (periodicCount > intervals.Count * 0.7)
            {
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Info",
                    Description = "Periodic transmission pattern detected",
                    Explanation = $"Messages arrive consistently every ~{medianInterval:F0}ms. " +
                        "This indicates regular polling or status reporting.",
                    Confidence = 0.8,
                    Evidence = new Dictionary<string, object>
                    {
                        { "MedianIntervalMs", medianInterval },
                        { "PeriodicMessagePercent", periodicCount * 100.0 / intervals.Count }
                    }
                });
            }

            return detections;
        }
    }
}
