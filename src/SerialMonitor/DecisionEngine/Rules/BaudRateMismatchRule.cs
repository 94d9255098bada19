using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects baud rate mismatch patterns (garbled data, framing errors)
    /// </summary>
    public class BaudRateMismatchRule : RuleEvaluator
    {
        public override string RuleId => "BAUD_MISMATCH";
        public override string RuleName => "Baud Rate Mismatch Detection";
        public override string Description => "Detects patterns indicating incorrect baud rate";

        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            // Both the total count and the count of non-empty RX messages must reach 10, or no
            // detection is returned.
            if (messages.Count < 10)
                return detections;

            // Dropping empty payloads keeps totalBytes above zero, so the percentages in Evidence
            // never divide by zero.
            var rxMessages = messages.Where(m => m.Direction == "RX" && m.RawData.Length > 0).ToList();
            
            if (rxMessages.Count < 10)
                return detections;

            // Look for patterns indicating baud rate issues:
            // 1. High percentage of non-printable characters where text is expected
            // 2. Repeated garbage characters at regular intervals

            int mismatchIndicators = 0;
            
            // Check 1: Non-printable ratio
            var totalBytes = rxMessages.Sum(m => m.RawData.Length);
            // Printable means 0x20 to 0x7E only, so tab, CR and LF also count as non-printable
            // here.
            var nonPrintable = rxMessages.Sum(m => m.RawData.Count(b => b < 0x20 || b > 0x7E));
            
            if (nonPrintable > totalBytes * 0.7)
            {
                mismatchIndicators++;
            }

            // Check 2: Repeated replacement characters (common with misaligned bytes)
            var replacementChars = rxMessages.Sum(m => m.TextContent.Count(c => c == '\uFFFD'));
            // The threshold scales with volume: more than two replacement characters per RX
            // message on average.
            if (replacementChars > rxMessages.Count * 2)
            {
                mismatchIndicators++;
            }

            // Check 3: Pattern of 0xFF bytes (common with framing errors at lower baud rates)
            var ffOrNullBytes = rxMessages.Sum(m => m.RawData.Count(b => b == 0xFF || b == 0x00));
            // 0x00 and 0xFF are counted together. With 1000 bytes, 400 does not trigger this check
            // and 401 does.
            if (ffOrNullBytes > totalBytes * 0.4)
            {
                mismatchIndicators++;
            }

            // Check 4: Inconsistent message boundaries (look for common garbage patterns)
            int garbagePatterns = 0;
            foreach (var msg in rxMessages)
            {
                if (msg.RawData.Length < 2)
                    continue;
                    
                // Adjacent pairs overlap, so a run of five bytes all at or above 0xF0 counts four
                // times.
                for (int i = 0; i < msg.RawData.Length - 1; i++)
                {
                    var b1 = msg.RawData[i];
                    var b2 = msg.RawData[i + 1];
                    // Look for patterns like 0xFE 0xFD or 0xFF 0xFE (common misalignments)
                    if ((b1 == 0xFE && b2 == 0xFD) || (b1 == 0xFF && b2 == 0xFE) || 
                        (b1 >= 0xF0 && b2 >= 0xF0))
                    {
                        garbagePatterns++;
                    }
                }
            }
            
            // This needs more than one flagged pair per RX message on average.
            if (garbagePatterns > rxMessages.Count)
            {
                mismatchIndicators++;
            }

            // If multiple indicators present, recommend baud rate investigation
            if (mismatchIndicators >= 2)
            {
                // At least two of the four checks must fire. Confidence is 0.9 for two, 0.95 for
                // three and 1.0 for four.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Critical",
                    Description = "Probable baud rate mismatch detected",
                    Explanation = $"Multiple indicators ({mismatchIndicators}/4) suggest incorrect baud rate configuration. " +
                        "Data appears corrupted in a way consistent with speed mismatch. " +
                        "Try common rates: 9600, 19200, 38400, 57600, 115200.",
                    Confidence = 0.8 + (mismatchIndicators * 0.05),
                    Evidence = new Dictionary<string, object>
                    {
                        { "IndicatorsTriggered", mismatchIndicators },
                        { "NonPrintablePercent", nonPrintable * 100.0 / totalBytes },
                        { "ReplacementChars", replacementChars },
                        { "FramingErrorPercent", ffOrNullBytes * 100.0 / totalBytes }
                    }
                });
            }

            return detections;
        }
    }
}
