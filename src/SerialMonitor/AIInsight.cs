/*
 * Plain property containers with no behavior: an AIInsight groups summary text, detected pattern
 * strings, assessment and health text, a timestamp, a confidence score and a list of
 * Recommendation entries.
 */
using System;
using System.Collections.Generic;

namespace SerialMonitor
{
    public class AIInsight
    {
        public string Summary { get; set; }

        public List<string> DetectedPatterns { get; set; }

        public string SystemAssessment { get; set; }

        public string HealthStatus { get; set; }

        /// <summary>
        /// Starts as null because no constructor creates the list, so callers must assign it before
        /// adding items.
        /// </summary>
        public List<Recommendation> Recommendations { get; set; }

        public DateTime AnalyzedAt { get; set; }

        public double ConfidenceScore { get; set; }
    }

    public class Recommendation
    {
        public string Action { get; set; }

        public string Reasoning { get; set; }

        public string Priority { get; set; }

        public double Confidence { get; set; }
    }
}
