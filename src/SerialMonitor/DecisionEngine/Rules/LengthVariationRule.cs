/*
 * Flags a wide spread or a shift in the lengths of non-empty received messages. It uses the
 * population standard deviation over the window and compares the first and second halves in
 * arrival order. At least ten messages overall and ten non-empty RX messages are required, so
 * every average below has data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects unexpected variations in message length
    /// </summary>
    public class LengthVariationRule : RuleEvaluator
    {
        public override string RuleId => "LENGTH_VAR";
        public override string RuleName => "Message Length Variation";
        public override string Description => "Monitors consistency of message lengths";
        
        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 10)
                return detections;
            
            // Zero-length messages are excluded, so every length is at least 1 and the half
            // averages stay positive.
            var rxMessages = messages.Where(m => m.Direction == "RX" && m.Length > 0).ToList();
            
            if (rxMessages.Count < 10)
                return detections;
            
            var lengths = rxMessages.Select(m => m.Length).ToList();
            
            // Calculate statistics
            double averageLength = lengths.Average();
            double stdDev = CalculateStdDev(lengths.Select(l => (double)l).ToList(), averageLength);
            
            // High variance indicates unstable protocol
            if (stdDev > averageLength * 0.5 && averageLength > 5)
            {
                // Info when the deviation exceeds half the mean and the mean is above 5 bytes.
                // Equal numbers of lengths 4 and 20 give mean 12 and deviation 8, and 8 > 6
                // triggers it.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Info",
                    Description = "Message lengths vary significantly",
                    Explanation = $"Average: {averageLength:F1} bytes, StdDev: {stdDev:F1}. " +
                                 $"Length variation may indicate variable-length protocol or mixed message types.",
                    Confidence = 0.6,
                    Evidence = new Dictionary<string, object>
                    {
                        { "AverageLength", averageLength },
                        { "StandardDeviation", stdDev },
                        { "MinLength", lengths.Min() },
                        { "MaxLength", lengths.Max() }
                    }
                });
            }
            
            // Check for sudden length changes between halves
            var firstHalf = lengths.Take(lengths.Count / 2);
            // With an odd count the second half gets the extra element, so 11 lengths split 5 and
            // 6.
            var secondHalf = lengths.Skip(lengths.Count / 2);
            
            double firstAvg = firstHalf.Average();
            double secondAvg = secondHalf.Average();
            
            if (Math.Abs(firstAvg - secondAvg) > Math.Max(firstAvg, secondAvg) * 0.5)
            {
                // Warning when the half averages differ by more than half the larger one. 4 then
                // 20 gives a difference of 16 against 10 and triggers it; 10 then 14 (4 against 7)
                // does not.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Warning",
                    Description = "Message length changed abruptly",
                    Explanation = $"Average length changed from {firstAvg:F1} to {secondAvg:F1} bytes. " +
                                 $"This may indicate protocol mode change or device reconfiguration.",
                    Confidence = 0.7,
                    Evidence = new Dictionary<string, object>
                    {
                        { "FirstHalfAvg", firstAvg },
                        { "SecondHalfAvg", secondAvg }
                    }
                });
            }
            
            return detections;
        }
        
        /// <summary>
        /// Population form, dividing by the count rather than count minus one; an empty list yields
        /// 0.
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
