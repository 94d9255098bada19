/*
 * Reports every gap longer than three seconds between consecutive buffered messages, in either
 * direction, as its own detection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects extended periods without communication (device freeze, disconnect)
    /// </summary>
    public class SilenceDetectionRule : RuleEvaluator
    {
        private const double SilenceThresholdSeconds = 3.0; // 3 seconds without data is suspicious
        
        public override string RuleId => "SILENCE";
        public override string RuleName => "Communication Silence Detection";
        public override string Description => "Detects extended periods without communication";
        
        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 2)
                return detections;
            
            // Find gaps in communication
            for (int i = 1; i < messages.Count; i++)
            {
                // Gaps follow buffer order and include TX as well as RX messages, so outgoing
                // traffic also breaks a silence.
                var gap = (messages[i].Timestamp - messages[i - 1].Timestamp).TotalSeconds;
                
                if (gap > SilenceThresholdSeconds)
                {
                    // A gap above 10 s is Critical with confidence 0.95; otherwise it is a Warning
                    // with 0.75. For example, 12.4 s is Critical, and three such gaps in one
                    // window are enough for the engine to report Faulty.
                    detections.Add(new Detection
                    {
                        RuleId = RuleId,
                        RuleName = RuleName,
                        Severity = gap > 10 ? "Critical" : "Warning",
                        Description = $"Communication silence of {gap:F1} seconds detected",
                        Explanation = $"No data received between {messages[i - 1].Timestamp:HH:mm:ss} and {messages[i].Timestamp:HH:mm:ss}. " +
                                     $"This may indicate device disconnect, power loss, or firmware hang.",
                        Confidence = gap > 10 ? 0.95 : 0.75,
                        Evidence = new Dictionary<string, object>
                        {
                            { "GapSeconds", gap },
                            { "StartTime", messages[i - 1].Timestamp },
                            { "EndTime", messages[i].Timestamp }
                        }
                    });
                }
            }
            
            return detections;
        }
    }
}
