/*
 * Scores received messages for corruption by counting per-message symptoms, and raises detections
 * when the share of affected RX messages crosses fixed fractions. The minimum of five counts
 * messages of both directions, while every ratio is taken over RX messages only. A Critical from
 * the malformed check feeds the engine's Unstable and Faulty grading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects framing errors and malformed messages
    /// </summary>
    public class FramingErrorRule : RuleEvaluator
    {
        public override string RuleId => "FRAMING_ERROR";
        public override string RuleName => "Framing Error Detection";
        public override string Description => "Detects malformed frames and protocol violations";
        
        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 5)
                return detections;
            
            var rxMessages = messages.Where(m => m.Direction == "RX").ToList();
            
            int malformedCount = 0;
            int nullByteCount = 0;
            int invalidCharCount = 0;
            
            foreach (var msg in rxMessages)
            {
                // Byte ratios are taken only when raw bytes exist. A message counts toward
                // nullByteCount when strictly more than 30% of its bytes are zero: 4 zeros in 10
                // bytes (4 > 3) count, but 3 do not.
                if (msg.RawData.Length > 0)
                {
                    // Check for excessive null bytes (indicates corruption)
                    if (msg.RawData.Count(b => b == 0) > msg.RawData.Length * 0.3)
                    {
                        nullByteCount++;
                    }
                    
                    // Check for control characters in text
                    if (msg.RawData.Count(b => b < 32 && b != 0x0A && b != 0x0D && b != 0x09) > msg.RawData.Length * 0.3)
                    {
                        invalidCharCount++;
                    }
                }
                
                // Check if text contains replacement characters ('?' only where the raw byte was not one)
                if (msg.TextContent.Contains("�") || msg.TextContent.Count(c => c == '?') > msg.RawData.Count(b => b == (byte)'?'))
                {
                    // A message counts as malformed if its text holds the replacement character,
                    // or holds more '?' characters than the raw data has '?' bytes. One '?' byte
                    // but three '?' in the text counts. With empty RawData, any '?' in the text
                    // counts.
                    malformedCount++;
                }
            }
            
            // This is zero when no RX messages exist; both checks below then compare 0 > 0 and add
            // nothing, so the percentage division only runs with a nonzero count.
            int totalRx = rxMessages.Count;
            
            // Detect high percentage of malformed messages
            if (malformedCount > totalRx * 0.2)
            {
                // Critical when strictly more than 20% of RX messages are malformed: with 10 RX
                // messages, 3 malformed trigger it and 2 do not.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Critical",
                    Description = $"{malformedCount} of {totalRx} messages appear malformed",
                    Explanation = $"High percentage of corrupted or unparseable messages. " +
                                 $"This typically indicates incorrect serial configuration (baud rate, data bits, parity, stop bits).",
                    Confidence = 0.85,
                    Evidence = new Dictionary<string, object>
                    {
                        { "MalformedCount", malformedCount },
                        { "TotalRxCount", totalRx },
                        { "MalformedPercentage", (malformedCount * 100.0) / totalRx }
                    }
                });
            }
            
            // Detect excessive null bytes
            if (nullByteCount > totalRx * 0.3)
            {
                // Warning when strictly more than 30% of RX messages were counted as null-heavy,
                // for example 4 of 10.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Warning",
                    Description = "Excessive null bytes in messages",
                    Explanation = $"Many messages contain predominantly null bytes. " +
                                 $"This may indicate partial transmission, buffer underruns, or device initialization issues.",
                    Confidence = 0.75,
                    Evidence = new Dictionary<string, object>
                    {
                        { "MessagesWithNulls", nullByteCount },
                        { "TotalRxCount", totalRx }
                    }
                });
            }
            
            return detections;
        }
    }
}
