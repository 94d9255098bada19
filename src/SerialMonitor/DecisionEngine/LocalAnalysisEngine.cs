/*
 * Keeps a rolling window of the most recent serial messages and, on demand, runs a fixed set of
 * rule objects over a snapshot of that window to grade communication health. AddMessage appends
 * under a lock on the buffer, and AnalyzeNow copies the buffer under the same lock, so rules work
 * on a stable list while new messages keep arriving. The combined detections are then reduced, in
 * order, to a SystemState, a few insight strings and rule-keyed recommendations. The state is
 * stored as the current state, and the result is raised through AnalysisCompleted before it is
 * returned. The data classes here carry messages, detections and results between the engine and
 * the rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SerialMonitor
{
    /// <summary>
    /// Overall health of the communication, as judged from the detections
    /// </summary>
    public enum SystemState
    {
        Unknown,
        Normal,
        Degraded,
        Unstable,
        Faulty
    }
    
    /// <summary>
    /// Represents a single message for analysis
    /// </summary>
    public class AnalyzedMessage
    {
        public DateTime Timestamp { get; set; }
        public string Direction { get; set; } // "RX" or "TX"
        public byte[] RawData { get; set; }
        public string TextContent { get; set; }
        /// <summary>
        /// For messages built by AddMessage this is the raw byte count, or the text's character
        /// count when no bytes were given. A message with null raw data and text "OK" therefore has
        /// Length 2 but an empty RawData.
        /// </summary>
        public int Length { get; set; }
        public Dictionary<string, object> ParsedFields { get; set; }
        
        public AnalyzedMessage()
        {
            ParsedFields = new Dictionary<string, object>();
        }
    }
    
    /// <summary>
    /// Represents a detected anomaly or insight
    /// </summary>
    public class Detection
    {
        /// <summary>
        /// GenerateRecommendations matches this as an exact string, so it must agree with the
        /// producing evaluator's RuleId.
        /// </summary>
        public string RuleId { get; set; }
        public string RuleName { get; set; }
        /// <summary>
        /// DetermineSystemState and GenerateInsights compare these exact, case-sensitive strings.
        /// Any other value counts as neither critical nor warning.
        /// </summary>
        public string Severity { get; set; } // "Critical", "Warning", "Info"
        public string Description { get; set; }
        public string Explanation { get; set; }
        public double Confidence { get; set; } // 0.0 to 1.0
        public DateTime DetectedAt { get; set; }
        /// <summary>
        /// Each rule evaluator here assigns its own dictionary in the object initializer, replacing
        /// the empty one from the constructor.
        /// </summary>
        public Dictionary<string, object> Evidence { get; set; }
        
        public Detection()
        {
            Evidence = new Dictionary<string, object>();
            // Stamped with local time when the rule builds the detection, not with the time of the
            // messages involved.
            DetectedAt = DateTime.Now;
        }
    }
    
    /// <summary>
    /// Represents a recommendation for user action
    /// </summary>
    public class LocalRecommendation
    {
        public string Action { get; set; }
        public string Reasoning { get; set; }
        public string Priority { get; set; } // "High", "Medium", "Low"
        /// <summary>
        /// Holds the RuleId strings of the detections that produced this recommendation.
        /// </summary>
        public string[] TriggeringRules { get; set; }
    }
    
    /// <summary>
    /// Result of local analysis
    /// </summary>
    public class AnalysisResult
    {
        public SystemState State { get; set; }
        public List<Detection> Detections { get; set; }
        public List<string> Insights { get; set; }
        public List<LocalRecommendation> Recommendations { get; set; }
        public DateTime AnalyzedAt { get; set; }
        public int MessagesAnalyzed { get; set; }
        public TimeSpan TimeWindow { get; set; }
        
        /// <summary>
        /// The lists start empty. AnalyzeNow replaces all three, while CreateEmptyResult replaces
        /// only Insights.
        /// </summary>
        public AnalysisResult()
        {
            Detections = new List<Detection>();
            Insights = new List<string>();
            Recommendations = new List<LocalRecommendation>();
            AnalyzedAt = DateTime.Now;
        }
    }
    
    /// <summary>
    /// Base class for all detection rules
    /// </summary>
    public abstract class RuleEvaluator
    {
        /// <summary>
        /// Checked by the engine before each analysis pass, and toggled by EnableRule through the
        /// RuleId.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public abstract string RuleId { get; }
        public abstract string RuleName { get; }
        public abstract string Description { get; }
        
        /// <summary>
        /// Receives a fresh copy of the buffer in arrival order. The engine treats a null or empty
        /// return as no findings and swallows any exception thrown here.
        /// </summary>
        public abstract List<Detection> Evaluate(List<AnalyzedMessage> messages);
    }
    
    /// <summary>
    /// Local rule-based analysis engine
    /// Analyzes serial communication patterns without AI dependencies
    /// </summary>
    public class LocalAnalysisEngine
    {
        /// <summary>
        /// Upper bound on buffered messages: the 101st message added pushes out the oldest.
        /// </summary>
        private const int MaxBufferSize = 100;
        /// <summary>
        /// Shared by AddMessage, AnalyzeNow and Clear, and also used as their lock object.
        /// </summary>
        private readonly List<AnalyzedMessage> messageBuffer;
        private readonly List<RuleEvaluator> rules;
        /// <summary>
        /// Last state computed by AnalyzeNow; Clear resets it to Unknown and GetCurrentState reads
        /// it.
        /// </summary>
        private SystemState currentState;
        private DateTime lastAnalysis;
        
        /// <summary>
        /// Raised synchronously at the end of each AnalyzeNow that had messages, on the caller's
        /// thread, with the same result object that is returned.
        /// </summary>
        public event EventHandler<AnalysisResult> AnalysisCompleted;
        
        public LocalAnalysisEngine()
        {
            messageBuffer = new List<AnalyzedMessage>();
            rules = new List<RuleEvaluator>();
            currentState = SystemState.Unknown;
            lastAnalysis = DateTime.Now;
            
            InitializeRules();
        }
        
        /// <summary>
        /// Initialize all detection rules
        /// </summary>
        private void InitializeRules()
        {
            // The order here sets the order in which rules run and in which their detections
            // appear in the result.
            rules.Add(new SilenceDetectionRule());
            rules.Add(new RepeatingMessageRule());
            rules.Add(new MessageFrequencyRule());
            rules.Add(new FramingErrorRule());
            rules.Add(new LengthVariationRule());
            rules.Add(new TimingAnomalyRule());
            rules.Add(new ProtocolStructureRule());
            rules.Add(new NoiseDetectionRule());
            rules.Add(new BaudRateMismatchRule());
        }
        
        /// <summary>
        /// Add a message to the analysis buffer
        /// </summary>
        public void AddMessage(DateTime timestamp, string direction, byte[] rawData, string textContent)
        {
            // Null inputs become empty values, so the rules can read RawData and TextContent
            // without null checks.
            var message = new AnalyzedMessage
            {
                Timestamp = timestamp,
                Direction = direction,
                RawData = rawData ?? new byte[0],
                TextContent = textContent ?? string.Empty,
                Length = rawData?.Length ?? textContent?.Length ?? 0
            };
            
            lock (messageBuffer)
            {
                messageBuffer.Add(message);
                
                // Maintain sliding window
                if (messageBuffer.Count > MaxBufferSize)
                {
                    // Each call adds exactly one message, so dropping the single oldest entry
                    // keeps the window at MaxBufferSize.
                    messageBuffer.RemoveAt(0);
                }
            }
        }
        
        /// <summary>
        /// Perform analysis on current buffer
        /// </summary>
        public AnalysisResult AnalyzeNow()
        {
            List<AnalyzedMessage> messagesToAnalyze;
            
            lock (messageBuffer)
            {
                if (messageBuffer.Count == 0)
                {
                    // An empty buffer returns an Unknown result at once, without touching
                    // currentState or raising AnalysisCompleted.
                    return CreateEmptyResult();
                }
                
                // The copy is taken inside the lock and the rules run outside it. AddMessage is
                // therefore not blocked during evaluation, and messages added meanwhile do not
                // appear in this pass.
                messagesToAnalyze = new List<AnalyzedMessage>(messageBuffer);
            }
            
            // TimeWindow is the span from the first to the last buffered timestamp; messages at
            // t=0 s and t=30 s give 30 seconds.
            var result = new AnalysisResult
            {
                MessagesAnalyzed = messagesToAnalyze.Count,
                TimeWindow = messagesToAnalyze.Last().Timestamp - messagesToAnalyze.First().Timestamp
            };
            
            // Run all enabled rules
            var allDetections = new List<Detection>();
            
            foreach (var rule in rules.Where(r => r.Enabled))
            {
                // A throwing rule contributes no detections, but the remaining rules still run and
                // the analysis still completes.
                try
                {
                    var detections = rule.Evaluate(messagesToAnalyze);
                    if (detections != null && detections.Count > 0)
                    {
                        allDetections.AddRange(detections);
                    }
                }
                catch (Exception)
                {
                    // Continue with other rules
                }
            }
            
            result.Detections = allDetections;
            
            // Determine system state based on detections
            result.State = DetermineSystemState(allDetections);
            // Saved so GetCurrentState returns this pass's state until the next analysis or Clear.
            currentState = result.State;
            
            // Generate insights
            result.Insights = GenerateInsights(allDetections, messagesToAnalyze);
            
            // Generate recommendations
            result.Recommendations = GenerateRecommendations(allDetections, result.State);
            
            lastAnalysis = DateTime.Now;
            
            // Fire event
            AnalysisCompleted?.Invoke(this, result);
            
            return result;
        }
        
        /// <summary>
        /// Determine overall system state based on detections
        /// </summary>
        private SystemState DetermineSystemState(List<Detection> detections)
        {
            // Precedence runs from the critical count to the warning count. Three or more
            // criticals give Faulty and one or two give Unstable; with no criticals, any warning
            // gives Degraded. Info-only detections fall through to Normal. For example, one
            // Critical plus five Warnings gives Unstable.
            if (detections.Count == 0)
            {
                return SystemState.Normal;
            }
            
            int criticalCount = detections.Count(d => d.Severity == "Critical");
            int warningCount = detections.Count(d => d.Severity == "Warning");
            
            if (criticalCount >= 3)
            {
                return SystemState.Faulty;
            }
            else if (criticalCount >= 1)
            {
                return SystemState.Unstable;
            }
            else if (warningCount >= 3)
            {
                return SystemState.Degraded;
            }
            else if (warningCount >= 1)
            {
                return SystemState.Degraded;
            }
            
            return SystemState.Normal;
        }
        
        /// <summary>
        /// Generate human-readable insights from detections
        /// </summary>
        private List<string> GenerateInsights(List<Detection> detections, List<AnalyzedMessage> messages)
        {
            // The messages list has at least one element here because AnalyzeNow returns early on
            // an empty buffer, so First and Last always find an element.
            var insights = new List<string>();
            
            if (detections.Count == 0)
            {
                insights.Add("Communication appears stable with no anomalies detected.");
                insights.Add($"Monitoring {messages.Count} messages over {(messages.Last().Timestamp - messages.First().Timestamp).TotalSeconds:F1} seconds.");
                return insights;
            }
            
            // Group by severity
            var criticals = detections.Where(d => d.Severity == "Critical").ToList();
            // Only Critical and Warning are summarised. Info detections appear in no line, so a
            // pass with only Info detections gives an empty list.
            var warnings = detections.Where(d => d.Severity == "Warning").ToList();
            
            if (criticals.Count > 0)
            {
                insights.Add($"🔴 {criticals.Count} critical issue(s) detected requiring immediate attention.");
                
                // At most three descriptions per severity are listed, in rule order, while the
                // headline still counts all of them.
                foreach (var critical in criticals.Take(3))
                {
                    insights.Add($"  • {critical.Description}");
                }
            }
            
            if (warnings.Count > 0)
            {
                insights.Add($"⚠ {warnings.Count} warning(s) detected indicating potential issues.");
                
                foreach (var warning in warnings.Take(3))
                {
                    insights.Add($"  • {warning.Description}");
                }
            }
            
            return insights;
        }
        
        /// <summary>
        /// Generate actionable recommendations
        /// </summary>
        private List<LocalRecommendation> GenerateRecommendations(List<Detection> detections, SystemState state)
        {
            // Each check adds at most one recommendation however many detections share that rule
            // ID, and the order of the checks fixes the order of the list.
            var recommendations = new List<LocalRecommendation>();
            
            // Baud rate mismatch recommendation
            if (detections.Any(d => d.RuleId == "BAUD_MISMATCH"))
            {
                recommendations.Add(new LocalRecommendation
                {
                    Action = "Verify baud rate configuration",
                    Reasoning = "Detected patterns consistent with incorrect baud rate settings",
                    Priority = "High",
                    TriggeringRules = new[] { "BAUD_MISMATCH" }
                });
            }
            
            // Silence detection recommendation
            if (detections.Any(d => d.RuleId == "SILENCE"))
            {
                recommendations.Add(new LocalRecommendation
                {
                    Action = "Check device connection and power",
                    Reasoning = "Extended communication silence detected",
                    Priority = "High",
                    TriggeringRules = new[] { "SILENCE" }
                });
            }
            
            // Repeating message recommendation
            if (detections.Any(d => d.RuleId == "REPEATING"))
            {
                recommendations.Add(new LocalRecommendation
                {
                    Action = "Check device firmware or reset device",
                    Reasoning = "Device appears stuck in a loop sending identical messages",
                    Priority = "Medium",
                    TriggeringRules = new[] { "REPEATING" }
                });
            }
            
            // Noise detection recommendation
            if (detections.Any(d => d.RuleId == "NOISE"))
            {
                recommendations.Add(new LocalRecommendation
                {
                    Action = "Inspect physical connection and cable quality",
                    Reasoning = "High noise level detected suggesting poor signal quality",
                    Priority = "High",
                    TriggeringRules = new[] { "NOISE" }
                });
            }
            
            // Framing error recommendation
            if (detections.Any(d => d.RuleId == "FRAMING_ERROR"))
            {
                recommendations.Add(new LocalRecommendation
                {
                    Action = "Verify serial parameters (data bits, stop bits, parity)",
                    Reasoning = "Framing errors indicate configuration mismatch",
                    Priority = "High",
                    TriggeringRules = new[] { "FRAMING_ERROR" }
                });
            }
            
            // General monitoring recommendation
            if (recommendations.Count == 0 && state == SystemState.Degraded)
            {
                // This fallback applies only when none of the five rule IDs above fired and the
                // state is Degraded. For example, a single FREQUENCY warning yields one Low
                // recommendation whose TriggeringRules holds FREQUENCY.
                recommendations.Add(new LocalRecommendation
                {
                    Action = "Monitor communication for pattern changes",
                    Reasoning = "Minor anomalies detected but not critical",
                    Priority = "Low",
                    TriggeringRules = detections.Select(d => d.RuleId).Distinct().ToArray()
                });
            }
            
            return recommendations;
        }
        
        /// <summary>
        /// Create empty result
        /// </summary>
        private AnalysisResult CreateEmptyResult()
        {
            // The state is Unknown rather than Normal because there is no data to judge.
            return new AnalysisResult
            {
                State = SystemState.Unknown,
                MessagesAnalyzed = 0,
                Insights = new List<string> { "No messages to analyze yet." }
            };
        }
        
        /// <summary>
        /// Clear all buffered messages
        /// </summary>
        public void Clear()
        {
            lock (messageBuffer)
            {
                messageBuffer.Clear();
            }
            // Rule enable flags are left as they are; only the buffer and the state are reset.
            currentState = SystemState.Unknown;
        }
        
        /// <summary>
        /// Get current system state
        /// </summary>
        public SystemState GetCurrentState()
        {
            return currentState;
        }
        
        /// <summary>
        /// Enable or disable a specific rule
        /// </summary>
        public void EnableRule(string ruleId, bool enabled)
        {
            // Unknown IDs are ignored without error, and the match is an exact, case-sensitive
            // string compare.
            var rule = rules.FirstOrDefault(r => r.RuleId == ruleId);
            if (rule != null)
            {
                rule.Enabled = enabled;
            }
        }
        
        /// <summary>
        /// Get list of all rules and their status
        /// </summary>
        public List<string> GetRuleList()
        {
            // Each entry reads like "SILENCE: Communication Silence Detection (Enabled)", listed
            // in InitializeRules order.
            return rules.Select(r => $"{r.RuleId}: {r.RuleName} ({(r.Enabled ? "Enabled" : "Disabled")})").ToList();
        }
    }
}
