/*
 * Finds runs of consecutive identical received messages and reports each run of at least
 * RepeatThreshold as one detection. The scan starts at each RX index and extends the run while
 * MessagesIdentical holds. After a hit it jumps past the run, so shorter sub-runs of the same
 * sequence are not reported again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects when device sends identical messages repeatedly (stuck loop)
    /// </summary>
    public class RepeatingMessageRule : RuleEvaluator
    {
        private const int RepeatThreshold = 5; // 5+ identical messages in sequence is suspicious
        
        public override string RuleId => "REPEATING";
        public override string RuleName => "Repeating Message Detection";
        public override string Description => "Detects when device sends identical messages repeatedly";
        
        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            // This gate counts messages of both directions. A window with fewer than five RX
            // messages still never enters the loop, because the loop bound goes negative.
            if (messages.Count < RepeatThreshold)
                return detections;
            
            var rxMessages = messages.Where(m => m.Direction == "RX").ToList();
            
            // Start positions stop at Count - RepeatThreshold because a run beginning later could
            // not reach the threshold, but the inner loop still reads to the end of the list.
            for (int i = 0; i <= rxMessages.Count - RepeatThreshold; i++)
            {
                var baseMessage = rxMessages[i];
                int consecutiveCount = 1;
                
                // Count how many consecutive identical messages follow
                for (int j = i + 1; j < rxMessages.Count; j++)
                {
                    if (MessagesIdentical(baseMessage, rxMessages[j]))
                    {
                        consecutiveCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                
                // If we found repeating pattern
                if (consecutiveCount >= RepeatThreshold)
                {
                    // Runs of 5 to 10 give a Warning and longer runs a Critical. For example, RX
                    // messages A×12 then B yield one Critical with count 12, and the scan resumes
                    // at B.
                    detections.Add(new Detection
                    {
                        RuleId = RuleId,
                        RuleName = RuleName,
                        Severity = consecutiveCount > 10 ? "Critical" : "Warning",
                        Description = $"Identical message repeated {consecutiveCount} times",
                        Explanation = $"Device appears stuck in a loop. This suggests firmware malfunction, " +
                                     $"configuration error, or device not processing commands properly.",
                        Confidence = 0.9,
                        Evidence = new Dictionary<string, object>
                        {
                            { "RepeatCount", consecutiveCount },
                            { "MessageContent", baseMessage.TextContent },
                            { "MessageLength", baseMessage.Length }
                        }
                    });
                    
                    // Skip ahead to avoid duplicate detections
                    i += consecutiveCount - 1;
                }
            }
            
            return detections;
        }
        
        private bool MessagesIdentical(AnalyzedMessage m1, AnalyzedMessage m2)
        {
            // Lengths must match first. When both sides have raw bytes they are compared byte for
            // byte; otherwise the texts are compared, so two text-only "OK" messages match.
            if (m1.Length != m2.Length)
                return false;
            
            // Compare raw data if available
            if (m1.RawData.Length > 0 && m2.RawData.Length > 0)
            {
                return m1.RawData.SequenceEqual(m2.RawData);
            }
            
            // Fall back to text comparison
            return m1.TextContent == m2.TextContent;
        }
    }
}
