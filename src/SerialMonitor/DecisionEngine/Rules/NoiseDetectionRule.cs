/*
 * Flags two separate kinds of trouble in received traffic, each adding its own detection, so a
 * call returns zero, one or two results. Only RX messages with a non-empty payload are examined,
 * and fewer than ten of them, or fewer than ten messages overall, yields an empty list. Byte
 * randomness is measured once over all pooled payloads by CalculateEntropy. A second check looks
 * at how many messages are very short.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Detects high noise levels or garbled data
    /// </summary>
    public class NoiseDetectionRule : RuleEvaluator
    {
        public override string RuleId => "NOISE";
        public override string RuleName => "Communication Noise Detection";
        public override string Description => "Detects high noise levels in communication";

        public override List<Detection> Evaluate(List<AnalyzedMessage> messages)
        {
            var detections = new List<Detection>();
            
            if (messages.Count < 10)
                return detections;

            var rxMessages = messages.Where(m => m.Direction == "RX" && m.RawData.Length > 0).ToList();
            
            if (rxMessages.Count < 10)
                return detections;

            // Calculate average entropy per byte over all received bytes (randomness indicator;
            // one short message alone holds too few bytes to come near the maximum)
            var avgEntropy = CalculateEntropy(rxMessages.SelectMany(m => m.RawData).ToArray());
            
            // High entropy (>0.9) suggests noise or encrypted data
            if (avgEntropy > 0.9)
            {
                // Reaching this needs more than 7.2 bits per byte. Even a perfectly even spread of
                // byte values only gets there with at least 148 distinct values, so plain text
                // drawn from a few dozen characters stays well below the threshold.
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Critical",
                    Description = "High noise level detected in communication",
                    Explanation = $"Data entropy: {avgEntropy:F2} (very high randomness). " +
                        "This indicates poor signal quality, incorrect configuration, or electrical interference.",
                    Confidence = 0.85,
                    Evidence = new Dictionary<string, object>
                    {
                        { "AverageEntropy", avgEntropy },
                        { "MaxEntropy", 1.0 }
                    }
                });
            }

            // Check for fragmented/incomplete packets
            var shortMessages = rxMessages.Count(m => m.Length < 3);
            // This counts the message's Length property rather than the payload array. With 20 RX
            // messages, 11 or more must be shorter than three, because 10 is not above 10.0.
            if (shortMessages > rxMessages.Count * 0.5)
            {
                detections.Add(new Detection
                {
                    RuleId = RuleId,
                    RuleName = RuleName,
                    Severity = "Warning",
                    Description = "Many fragmented short messages",
                    Explanation = $"{shortMessages} of {rxMessages.Count} messages are very short (<3 bytes). " +
                        "This may indicate noise spikes or partial transmissions.",
                    Confidence = 0.7,
                    Evidence = new Dictionary<string, object>
                    {
                        { "ShortMessageCount", shortMessages },
                        { "TotalMessages", rxMessages.Count }
                    }
                });
            }

            return detections;
        }

        /// <summary>
        /// Computes Shannon entropy in bits per byte from a 256-slot histogram, then divides by 8
        /// so the result lies between 0 and 1. For example, two byte values appearing equally often
        /// give 1 bit, which becomes 0.125; an empty array returns 0.
        /// </summary>
        private double CalculateEntropy(byte[] data)
        {
            if (data.Length == 0)
                return 0;

            var frequency = new int[256];
            foreach (var b in data)
                frequency[b]++;

            double entropy = 0;
            foreach (var freq in frequency)
            {
                if (freq > 0)
                {
                    double p = (double)freq / data.Length;
                    entropy -= p * Math.Log(p, 2);
                }
            }

            return entropy / 8.0; // Normalize to 0-1
        }
    }
}
