/*
 * Collects recent serial traffic into a rolling window and periodically sends it to a hosted
 * language-model API for diagnosis. AddMessage appends to a buffer capped at 100 entries and,
 * after every tenth message when no analysis is running, starts AnalyzeMessagesAsync on the thread
 * pool; TriggerAnalysis starts one on demand. The analysis copies the buffer under its lock,
 * renders the copy as a text report with BuildAnalysisContext, and posts it through
 * CallAIForAnalysis, then stores and raises the resulting insight. Failed calls and unparsable
 * replies become a fallback insight instead of an exception. The isAnalyzing flag, tested and set
 * under the buffer lock, keeps a second analysis from starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SerialMonitor
{
    /// <summary>
    /// AI Engine for analyzing serial communication patterns and providing recommendations
    /// Integrates with Claude API for real-time diagnostic assistance
    /// </summary>
    public class AIAnalysisEngine
    {
        /// <summary>
        /// Upper bound on the rolling window: adding a 101st message drops the oldest, so each
        /// analysis sees at most the last 100 messages.
        /// </summary>
        private const int MaxMessageBuffer = 100;
        private const int AnalysisInterval = 10; // Analyze every 10 messages

        /// <summary>
        /// Rolling window in arrival order. It also serves as the lock object that guards both its
        /// own contents and the test-and-set of isAnalyzing.
        /// </summary>
        private readonly List<SerialMessage> messageBuffer;
        private readonly HttpClient httpClient;
        private readonly string apiBaseUrl;
        /// <summary>
        /// Counts additions since the last automatic trigger; it is reset when AddMessage starts an
        /// analysis and by Clear, but not by TriggerAnalysis.
        /// </summary>
        private int messagesSinceLastAnalysis;
        /// <summary>
        /// Holds the latest insight, which may be a fallback insight; it is null until the first
        /// analysis completes, and again after Clear.
        /// </summary>
        private AIInsight lastInsight;
        /// <summary>
        /// Set to true under the buffer lock in AnalyzeMessagesAsync and cleared in its finally
        /// block, so it spans one whole analysis run.
        /// </summary>
        private bool isAnalyzing;

        /// <summary>
        /// Raised from the background analysis task after lastInsight is updated, not on the thread
        /// that added the message.
        /// </summary>
        public event EventHandler<AIInsight> InsightGenerated;

        public AIAnalysisEngine()
        {
            messageBuffer = new List<SerialMessage>();
            httpClient = new HttpClient();
            
            // Get API key from environment or config
            string apiKey = Environment.GetEnvironmentVariable("ANTHROPIC_API_KEY");
            // The environment variable wins; the config file beside the executable is read only
            // when the variable is missing or empty, and its whole trimmed content is used as the
            // key.
            if (string.IsNullOrEmpty(apiKey))
            {
                // Try to read from config file
                string configPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "api_config.txt");
                if (System.IO.File.Exists(configPath))
                {
                    apiKey = System.IO.File.ReadAllText(configPath).Trim();
                }
            }

            // Without a key, no auth headers are added and requests are still sent; a non-success
            // status then yields a fallback insight.
            if (!string.IsNullOrEmpty(apiKey))
            {
                httpClient.DefaultRequestHeaders.Add("x-api-key", apiKey);
                httpClient.DefaultRequestHeaders.Add("anthropic-version", "2023-06-01");
            }

            // An optional base URL override redirects requests to another host; otherwise the
            // public default endpoint is used.
            apiBaseUrl = Environment.GetEnvironmentVariable("ANTHROPIC_BASE_URL");
            if (string.IsNullOrEmpty(apiBaseUrl))
            {
                apiBaseUrl = "https://api.anthropic.com";
            }

            messagesSinceLastAnalysis = 0;
            isAnalyzing = false;
        }

        /// <summary>
        /// Add a new message to the buffer for analysis
        /// </summary>
        public void AddMessage(DateTime timestamp, string direction, string content, byte[] rawBytes)
        {
            // Length uses the raw byte count and falls back to the character count of content when
            // rawBytes is null. A null rawBytes is stored as an empty array, so the hex rendering
            // can test Length directly.
            var msg = new SerialMessage
            {
                Timestamp = timestamp,
                Direction = direction,
                Content = content,
                RawBytes = rawBytes ?? new byte[0],
                Length = rawBytes?.Length ?? content.Length
            };

            lock (messageBuffer)
            {
                messageBuffer.Add(msg);
                // Example: with 100 entries, adding one makes 101, so index 0 (the oldest) is
                // removed and the count returns to 100.
                if (messageBuffer.Count > MaxMessageBuffer)
                {
                    messageBuffer.RemoveAt(0);
                }
            }

            messagesSinceLastAnalysis++;

            // Trigger analysis every N messages
            if (messagesSinceLastAnalysis >= AnalysisInterval && !isAnalyzing)
            {
                // The counter is reset before the task starts. If a run is already in progress,
                // the count keeps growing, and the check fires on the first message after that run
                // ends.
                messagesSinceLastAnalysis = 0;
                // Not awaited; AnalyzeMessagesAsync catches its own exceptions.
                Task.Run(() => AnalyzeMessagesAsync());
            }
        }

        /// <summary>
        /// Get the most recent analysis result
        /// </summary>
        public AIInsight GetLastInsight()
        {
            return lastInsight;
        }

        /// <summary>
        /// Manually trigger an analysis
        /// </summary>
        public void TriggerAnalysis()
        {
            // Only a quick pre-check; AnalyzeMessagesAsync repeats it under the lock, so an
            // overlapping request just returns.
            if (!isAnalyzing)
            {
                Task.Run(() => AnalyzeMessagesAsync());
            }
        }

        /// <summary>
        /// Analyze the message buffer using Claude API
        /// </summary>
        private async Task AnalyzeMessagesAsync()
        {
            // Test-and-set under the lock. An early return here happens before the try block, so
            // it leaves the running analysis's flag untouched.
            lock (messageBuffer)
            {
                if (isAnalyzing) return;
                isAnalyzing = true;
            }

            try
            {
                List<SerialMessage> messagesCopy;
                lock (messageBuffer)
                {
                    // An empty buffer, for example right after Clear, ends the run early; this
                    // also keeps BuildAnalysisContext from calling First and Last on an empty
                    // list.
                    if (messageBuffer.Count == 0)
                    {
                        isAnalyzing = false;
                        return;
                    }
                    // The snapshot is taken under the lock so AddMessage can keep writing while
                    // the slow HTTP call works on the copy.
                    messagesCopy = new List<SerialMessage>(messageBuffer);
                }

                // Build context for AI analysis
                string context = BuildAnalysisContext(messagesCopy);
                
                // Call Claude API
                var insight = await CallAIForAnalysis(context);
                
                // CallAIForAnalysis turns its failures into fallback insights, so those are stored
                // and raised like real ones.
                if (insight != null)
                {
                    lastInsight = insight;
                    InsightGenerated?.Invoke(this, insight);
                }
            }
            catch (Exception)
            {
                // Silently handle analysis errors to avoid disrupting serial monitoring
            }
            finally
            {
                // Runs on every exit after the flag was set, including the empty-buffer return and
                // swallowed errors, so later triggers are not blocked.
                isAnalyzing = false;
            }
        }

        /// <summary>
        /// Build context string for AI analysis
        /// </summary>
        private string BuildAnalysisContext(List<SerialMessage> messages)
        {
            var sb = new StringBuilder();
            sb.AppendLine("=== SERIAL COMMUNICATION ANALYSIS REQUEST ===");
            sb.AppendLine();
            sb.AppendLine($"Total Messages: {messages.Count}");
            // Span between the first and last entries. For example, 09:00:01.000 to 09:00:03.500
            // gives 2.50 seconds; the list is taken in arrival order.
            sb.AppendLine($"Time Span: {(messages.Last().Timestamp - messages.First().Timestamp).TotalSeconds:F2} seconds");
            sb.AppendLine();

            // Statistics
            int rxCount = messages.Count(m => m.Direction == "RX");
            // Direction is compared case-sensitively against exactly RX and TX, so any other value
            // counts toward neither total.
            int txCount = messages.Count(m => m.Direction == "TX");
            sb.AppendLine($"RX Messages: {rxCount}");
            sb.AppendLine($"TX Messages: {txCount}");
            sb.AppendLine();

            // Recent message samples
            sb.AppendLine("=== RECENT MESSAGE HISTORY ===");
            for (int i = 0; i < messages.Count; i++)
            {
                var msg = messages[i];
                // Gap to the previous entry; the first entry gets 0, and a gap that is not
                // positive prints no suffix. For example, entries at .100 and .350 give +250ms.
                var deltaTime = i > 0 ? (msg.Timestamp - messages[i-1].Timestamp).TotalMilliseconds : 0;
                
                sb.AppendLine($"[{msg.Timestamp:HH:mm:ss.fff}] [{msg.Direction}] " +
                             $"({msg.Length} bytes) {(deltaTime > 0 ? $"+{deltaTime:F0}ms" : "")}");
                
                // Show content
                sb.AppendLine($"  Content: {msg.Content}");
                
                // Show hex if binary
                if (msg.RawBytes.Length > 0)
                {
                    // Bytes are rendered as space-separated pairs, so {0x0A, 0xFF} becomes 0A FF.
                    // The result is cut at 100 characters (about 33 bytes) and marked with an
                    // ellipsis.
                    string hex = BitConverter.ToString(msg.RawBytes).Replace("-", " ");
                    if (hex.Length > 100) hex = hex.Substring(0, 100) + "...";
                    sb.AppendLine($"  Hex: {hex}");
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Call Claude API for intelligent analysis
        /// </summary>
        private async Task<AIInsight> CallAIForAnalysis(string context)
        {
            try
            {
                // The system prompt asks for a JSON object whose field names match those read by
                // the parsing code below.
                var requestBody = new
                {
                    model = "claude-sonnet-4-20250514",
                    max_tokens = 2000,
                    system = @"You are an expert serial communication diagnostic assistant. Analyze the provided serial message data and provide structured insights.

Your analysis must include:
1. **Summary**: Brief overview of what you observe
2. **Detected Patterns**: List any patterns, repetitions, timing anomalies, or protocol characteristics
3. **System Assessment**: Overall health and state of the communication (Normal/Degraded/Unstable/Faulty)
4. **Recommendations**: Actionable suggestions with reasoning and priority

Format your response as JSON:
{
  ""summary"": ""Brief overview"",
  ""patterns"": [""pattern1"", ""pattern2""],
  ""assessment"": ""Detailed assessment"",
  ""health_status"": ""Normal|Degraded|Unstable|Faulty"",
  ""recommendations"": [
    {
      ""action"": ""What to do"",
      ""reasoning"": ""Why"",
      ""priority"": ""High|Medium|Low"",
      ""confidence"": 0.85
    }
  ],
  ""confidence"": 0.90
}

Be specific about timing, data patterns, protocol structure. Think like an engineer debugging unknown hardware.",
                    messages = new[]
                    {
                        new
                        {
                            // A single user turn carries the whole report; nothing from earlier
                            // analyses is sent along.
                            role = "user",
                            content = context
                        }
                    }
                };

                var content = new StringContent(
                    JsonConvert.SerializeObject(requestBody),
                    Encoding.UTF8,
                    "application/json");

                // TrimEnd prevents a doubled slash when the configured base URL ends with one.
                var response = await httpClient.PostAsync(apiBaseUrl.TrimEnd('/') + "/v1/messages", content);
                
                if (!response.IsSuccessStatusCode)
                {
                    // The fallback's pattern list carries the HTTP status code.
                    return CreateFallbackInsight($"API Error: {response.StatusCode}");
                }

                var responseText = await response.Content.ReadAsStringAsync();
                // The reply is read dynamically, taking the text of the first content block; a
                // missing field throws and lands in the catch below.
                dynamic result = JsonConvert.DeserializeObject(responseText);
                
                // Extract text from Claude response
                string aiResponse = result.content[0].text;
                
                // Try to parse JSON from response
                int jsonStart = aiResponse.IndexOf('{');
                // Taking the span from the first { to the last } strips prose or code fences
                // around the JSON. For example, Here: {...} done yields just the braces and what
                // they enclose.
                int jsonEnd = aiResponse.LastIndexOf('}');
                
                if (jsonStart >= 0 && jsonEnd > jsonStart)
                {
                    string jsonPart = aiResponse.Substring(jsonStart, jsonEnd - jsonStart + 1);
                    dynamic analysis = JsonConvert.DeserializeObject(jsonPart);
                    
                    // A missing summary or assessment becomes null, and a missing confidence
                    // becomes 0.5. A missing patterns or recommendations array throws, which
                    // produces a fallback insight.
                    var insight = new AIInsight
                    {
                        Summary = analysis.summary,
                        DetectedPatterns = ((Newtonsoft.Json.Linq.JArray)analysis.patterns).Select(p => p.ToString()).ToList(),
                        SystemAssessment = analysis.assessment,
                        HealthStatus = analysis.health_status,
                        Recommendations = new List<Recommendation>(),
                        AnalyzedAt = DateTime.Now,
                        ConfidenceScore = analysis.confidence ?? 0.5
                    };

                    // Each recommendation without its own confidence gets 0.5.
                    foreach (var rec in analysis.recommendations)
                    {
                        insight.Recommendations.Add(new Recommendation
                        {
                            Action = rec.action,
                            Reasoning = rec.reasoning,
                            Priority = rec.priority,
                            Confidence = rec.confidence ?? 0.5
                        });
                    }

                    return insight;
                }
                
                // Reached when no ordered brace pair is found, such as a plain-text answer.
                return CreateFallbackInsight("Could not parse AI response");
            }
            catch (Exception ex)
            {
                // Network, JSON and dynamic-binding failures all end here, with the exception
                // message as the fallback's pattern.
                return CreateFallbackInsight($"Analysis error: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds a placeholder insight with the error text as its only pattern, health Unknown and
        /// confidence 0, plus one low-priority recommendation to keep monitoring manually.
        /// </summary>
        private AIInsight CreateFallbackInsight(string error)
        {
            return new AIInsight
            {
                Summary = "AI analysis unavailable",
                DetectedPatterns = new List<string> { error },
                SystemAssessment = "Unable to analyze at this time",
                HealthStatus = "Unknown",
                Recommendations = new List<Recommendation>
                {
                    new Recommendation
                    {
                        Action = "Continue monitoring manually",
                        Reasoning = "AI analysis system encountered an error",
                        Priority = "Low",
                        Confidence = 1.0
                    }
                },
                AnalyzedAt = DateTime.Now,
                ConfidenceScore = 0
            };
        }

        /// <summary>
        /// Clear the message buffer
        /// </summary>
        public void Clear()
        {
            // A run already in progress keeps its snapshot and can still set lastInsight after
            // this clears it.
            lock (messageBuffer)
            {
                messageBuffer.Clear();
            }
            messagesSinceLastAnalysis = 0;
            lastInsight = null;
        }
    }
}
