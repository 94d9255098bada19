/*
 * Describes how received traffic is framed rather than flagging faults, so every detection it
 * emits is Info. It applies the same ten-message minimum to non-empty RX messages, then tallies
 * the first and last byte of each payload into two histograms. A start or end marker is reported
 * when one value covers more than 70% of messages. A separate pass classes each message as
 * text-like or binary by its share of printable ASCII bytes and reports at most one of the two
 * encodings. Header, footer and encoding results are independent, so zero to three detections can
 * come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects protocol structure patterns (headers, footers, delimiters)
    /// </summary>
    public class ProtocolStructureRule : RuleEvaluator
    {
        public override string RuleId => "PROTOCOL";
        public override string RuleName => "Protocol Structure Analysis";
        public override string Description => "Analyzes message structure for protocol patterns";

        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 10)
                return detections;

            var rxMessages = messages.Where(m => m.Direction == "RX" && m.RawData.Length > 0).ToList();
            
            if (rxMessages.Count < 10)
                return detections;

            // Analyze first and last bytes
            var firstBytes = new Dictionary<byte, int>();
            var lastBytes = new Dictionary<byte, int>();

            foreach (var msg in rxMessages)
            {
                if (msg.RawData.Length == 0) continue;
                
                // Index 0 and Length - 1 are always valid here because empty payloads were
                // filtered out before this loop.
                var first = msg.RawData[0];
                var last = msg.RawData[msg.RawData.Length - 1];
                
                // A byte seen for the first time is added with zero before the shared increment
                // below.
                if (!firstBytes.ContainsKey(first))
                    firstBytes[first] = 0;
                firstBytes[first]++;
                
                if (!lastBytes.ContainsKey(last))
                    lastBytes[last] = 0;
                lastBytes[last]++;
            }

            // Check for consistent header
            if (firstBytes.Count > 0)
            {
                // Only one byte value can exceed 70% of the messages, so the order of ties never
                // affects whether a marker is reported. With 20 messages the leading byte needs at
                // least 15.
                var mostCommonFirst = firstBytes.OrderByDescending(kvp => kvp.Value).First();
                
                if (mostCommonFirst.Value > rxMessages.Count * 0.7)
                {
                    detections.Add(new Detection
                    {
                        RuleId = RuleId,
                        RuleName = RuleName,
                        Severity = "Info",
                        Description = $"Consistent start marker detected: 0x{mostCommonFirst.Key:X2}",
                        Explanation = $"{mostCommonFirst.Value} of {rxMessages.Count} messages start with 0x{mostCommonFirst.Key:X2}. " +
                            "This indicates a structured protocol with packet framing.",
                        Confidence = 0.85,
                        Evidence = new Dictionary<string, object>
                        {
                            { "StartByte", $"0x{mostCommonFirst.Key:X2}" },
                            { "Occurrences", mostCommonFirst.Value },
                            { "Percentage", mostCommonFirst.Value * 100.0 / rxMessages.Count }
                        }
                    });
                }
            }

            // Check for consistent footer
            if (lastBytes.Count > 0)
            {
                // Works the same way as the header check but on the last byte. A single-byte
                // message counts toward both histograms with the same value.
                var mostCommonLast = lastBytes.OrderByDescending(kvp => kvp.Value).First();
                
                if (mostCommonLast.Value > rxMessages.Count * 0.7)
                {
                    detections.Add(new Detection
                    {
                        RuleId = RuleId,
                        RuleName = RuleName,
                        Severity = "Info",
                        Description = $"Consistent end marker detected: 0x{mostCommonLast.Key:X2}",
                        Explanation = $"{mostCommonLast.Value} of {rxMessages.Count} messages end with 0x{mostCommonLast.Key:X2}. " +
                            "This confirms structured protocol with clear packet boundaries.",
                        Confidence = 0.85,
                        Evidence = new Dictionary<string, object>
                        {
                            { "EndByte", $"0x{mostCommonLast.Key:X2}" },
                            { "Occurrences", mostCommonLast.Value },
                            { "Percentage", mostCommonLast.Value * 100.0 / rxMessages.Count }
                        }
                    });
                }
            }

            // Check for ASCII-based protocol
            int asciiMessages = 0;
            int binaryMessages = 0;

            foreach (var msg in rxMessages)
            {
                var printableCount = msg.RawData.Count(b => b >= 0x20 && b <= 0x7E);
                
                // A message counts as ASCII when more than 80% of its bytes fall in 0x20–0x7E, and
                // as binary when fewer than 30% do; anything between is counted in neither. Line
                // endings such as 0x0D 0x0A count against the printable share, so a 10-byte line
                // ending in CR LF has only 8 printable bytes and misses the ASCII class.
                if (printableCount > msg.RawData.Length * 0.8)
                    asciiMessages++;
                else if (printableCount < msg.RawData.Length * 0.3)
                    binaryMessages++;
            }

            // Each message lands in at most one class, so both totals cannot pass 80% together.
            // The else-if only settles which one is reported.
            if (asciiMessages > rxMessages.Count * 0.8)
            {
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Info",
                    Description = "ASCII text-based protocol detected",
                    Explanation = "Most messages contain printable ASCII characters. Protocol is human-readable.",
                    Confidence = 0.9,
                    Evidence = new Dictionary<string, object>
                    {
                        { "AsciiMessages", asciiMessages },
                        { "TotalMessages", rxMessages.Count }
                    }
                });
            }
            else if (binaryMessages > rxMessages.Count * 0.8)
            {
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Info",
                    Description = "Binary protocol detected",
                    Explanation = "Most messages contain non-printable bytes. Protocol uses binary encoding.",
                    Confidence = 0.9,
                    Evidence = new Dictionary<string, object>
                    {
                        { "BinaryMessages", binaryMessages },
                        { "TotalMessages", rxMessages.Count }
                    }
                });
            }

            return detections;
        }
    }
}
