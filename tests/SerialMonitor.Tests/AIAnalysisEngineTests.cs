using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SerialMonitor.Tests
{
    /// <summary>Runs against stubs/messages-api.py, which stubs/with-standins.sh starts and points ANTHROPIC_BASE_URL at.</summary>
    public class AIAnalysisEngineTests
    {
        /// <summary>
        /// The object is built while the variable holds the given value. The previous value is put
        /// back even if construction throws, and null means unset, so no key leaks into other
        /// tests.
        /// </summary>
        private static T WithEnvironment<T>(string name, string value, Func<T> create)
        {
            string before = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            try { return create(); }
            finally { Environment.SetEnvironmentVariable(name, before); }
        }

        /// <summary>
        /// The handler is attached before the trigger runs, so an insight raised before trigger
        /// returns is still caught. The wait gives up after 10 s.
        /// </summary>
        private static AIInsight NextInsight(AIAnalysisEngine engine, Action trigger)
        {
            AIInsight raised = null;
            var done = new ManualResetEventSlim();
            engine.InsightGenerated += (sender, insight) => { raised = insight; done.Set(); };
            trigger();
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)), "no insight");
            return raised;
        }

        [Fact]
        public void TheTenthMessageBringsTheInsightComputedFromTheTraffic()
        {
            var engine = WithEnvironment("ANTHROPIC_API_KEY", "standin-key", () => new AIAnalysisEngine());
            DateTime start = DateTime.Now;
            AIInsight insight = NextInsight(engine, () =>
            {
                // Messages 2, 5 and 8 are RX "OK" and the other seven are TX "AT", 250 ms apart.
                // The tenth message starts the analysis without a manual trigger.
                for (int i = 0; i < 10; i++)
                {
                    string text = i % 3 == 2 ? "OK" : "AT";
                    engine.AddMessage(start.AddMilliseconds(250 * i), i % 3 == 2 ? "RX" : "TX", text, Encoding.ASCII.GetBytes(text));
                }
            });

            // The span is 9 × 250 ms = 2.25 s, and 10 / 2.25 ≈ 4.44, shown as 4.4 msg/s.
            Assert.Equal("10 messages (3 RX, 7 TX) over 2.25 s, 4.4 msg/s", insight.Summary);
            Assert.Equal(new[] { "3 RX and 7 TX messages over 2.25 s", "'AT' repeated 7 times", "'OK' repeated 3 times" }, insight.DetectedPatterns);
            Assert.Equal("Communication looks degraded: 2 distinct contents in 10 messages.", insight.SystemAssessment);
            Assert.Equal("Degraded", insight.HealthStatus);
            Assert.Equal(0.55, insight.ConfidenceScore, 3);
            Recommendation recommendation = insight.Recommendations.Single();
            Assert.Equal("Check why the same message repeats", recommendation.Action);
            Assert.Equal("'AT' repeated 7 times", recommendation.Reasoning);
            Assert.Equal("Medium", recommendation.Priority);
            Assert.Equal(0.85, recommendation.Confidence, 3);
            Assert.Same(insight, engine.GetLastInsight());

            engine.Clear();
            Assert.Null(engine.GetLastInsight());
        }

        [Fact]
        public void AFailedCallGivesTheFallbackInsight()
        {
            // With no key the stub answers Unauthorized, and the engine turns that into the
            // fallback insight with zero confidence.
            var withoutKey = WithEnvironment("ANTHROPIC_API_KEY", null, () => new AIAnalysisEngine());
            withoutKey.AddMessage(DateTime.Now, "RX", "OK", Encoding.ASCII.GetBytes("OK"));
            // TriggerAnalysis starts an analysis with a single message, well short of the ten that
            // start one on their own.
            AIInsight refused = NextInsight(withoutKey, withoutKey.TriggerAnalysis);
            Assert.Equal("AI analysis unavailable", refused.Summary);
            Assert.Equal(new[] { "API Error: Unauthorized" }, refused.DetectedPatterns);
            Assert.Equal("Unknown", refused.HealthStatus);
            Assert.Equal(0, refused.ConfidenceScore);

            // Nothing is expected to listen on loopback port 1, so the request fails without any
            // answer and the error text takes the "Analysis error: " form.
            var unreachable = WithEnvironment("ANTHROPIC_BASE_URL", "http://127.0.0.1:1",
                () => WithEnvironment("ANTHROPIC_API_KEY", "standin-key", () => new AIAnalysisEngine()));
            unreachable.AddMessage(DateTime.Now, "RX", "OK", Encoding.ASCII.GetBytes("OK"));
            Assert.StartsWith("Analysis error: ", NextInsight(unreachable, unreachable.TriggerAnalysis).DetectedPatterns.Single());
        }

        [Theory]
        [InlineData("standin-key")]
        [InlineData(null)]
        public void TheWindowShowsTheCloudInsightButNotTheFallback(string key)
        {
            // The window is built while the key is set, so its engine sees that key.
            using (var window = WithEnvironment("ANTHROPIC_API_KEY", key, () => new Window()))
            {
                window.Connect();
                var engine = window.Get<AIAnalysisEngine>("aiEngine");
                window.Get<TextBox>("txtSend").Text = "PING";
                NextInsight(engine, () =>
                {
                    for (int i = 0; i < 10; i++)
                    {
                        // Ten sends of "PING" are the ten messages that start an analysis.
                        window.Click("btnSend");
                    }
                });
                // Lets any update posted to the UI thread by the insight handler run before the
                // controls are read.
                Application.DoEvents();

                // The fallback insight is not shown, so the summary keeps its initial text.
                if (key == null)
                {
                    Assert.Equal("Waiting for data...", window.Text("txtAISummary"));
                    return;
                }
                Assert.StartsWith("[CLOUD AI] 10 messages (0 RX, 10 TX) over ", window.Text("txtAISummary"));
                Assert.Contains("'PING' repeated 10 times", window.Items("lstAIPatterns"));
                Assert.Equal("Unstable", window.Text("lblAIHealthValue"));
                // The last "⚠" entry is taken because other entries in the list may also start
                // with it.
                Assert.StartsWith("⚠ Check the device's power, cable and baud rate (Confidence: 80", window.Items("lstAIRecommendations").Last(item => item.StartsWith("⚠")));
            }
        }
    }
}
