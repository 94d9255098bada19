using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace SerialMonitor.Tests
{
    public class LocalAnalysisEngineTests
    {
        /// <summary>
        /// A fixed start keeps every timestamp, and the windows derived from them, the same on each
        /// run.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 12, 10, 12, 0, 0);

        /// <summary>RX messages, one every stepMs.</summary>
        private static List<AnalyzedMessage> Rx(double stepMs, params string[] texts) =>
            texts.Select((text, i) => Message(i * stepMs, Encoding.ASCII.GetBytes(text))).ToList();

        /// <summary>
        /// The text is always decoded from the bytes here. Tests that need the two to disagree
        /// overwrite RawData or TextContent afterwards.
        /// </summary>
        private static AnalyzedMessage Message(double atMs, byte[] data, string direction = "RX") => new AnalyzedMessage
        {
            Timestamp = Start.AddMilliseconds(atMs),
            Direction = direction,
            RawData = data,
            TextContent = Encoding.ASCII.GetString(data),
            Length = data.Length
        };

        /// <summary>
        /// count identical RX messages, 100 ms apart.
        /// </summary>
        private static List<AnalyzedMessage> Repeat(int count, string text) => Rx(100, Enumerable.Repeat(text, count).ToArray());

        /// <summary>
        /// Gives one message more than there are intervals. (3000, 3500, 10500) puts messages at 0,
        /// 3000, 6500 and 17000 ms.
        /// </summary>
        private static List<AnalyzedMessage> AtIntervals(params double[] intervalsMs)
        {
            double at = 0;
            var messages = new List<AnalyzedMessage> { Message(0, Encoding.ASCII.GetBytes("$PING")) };
            foreach (double interval in intervalsMs)
            {
                messages.Add(Message(at += interval, Encoding.ASCII.GetBytes("$PING")));
            }
            return messages;
        }

        private static string[] Found(RuleEvaluator rule, List<AnalyzedMessage> messages) => Described(rule.Evaluate(messages));

        private static string[] Described(IEnumerable<Detection> detections) =>
            detections.Select(d => $"{d.Severity}: {d.Description}").ToArray();

        /// <summary>
        /// This engine's AddMessage takes the raw bytes before the text, the reverse of
        /// AIAnalysisEngine.AddMessage.
        /// </summary>
        private static AnalysisResult Analyze(LocalAnalysisEngine engine, IEnumerable<AnalyzedMessage> messages)
        {
            foreach (var message in messages)
            {
                engine.AddMessage(message.Timestamp, message.Direction, message.RawData, message.TextContent);
            }
            return engine.AnalyzeNow();
        }

        [Fact]
        public void AnalyzesTheLastHundredMessagesAndMapsAStuckDeviceToUnstable()
        {
            var engine = new LocalAnalysisEngine();
            AnalysisResult raised = null;
            engine.AnalysisCompleted += (sender, result) => raised = result;

            // Five BOOT messages are followed by 100 PING messages shifted 1 s later. Only the
            // last hundred are analyzed, so every BOOT drops out.
            var messages = Rx(100, "BOOT", "BOOT", "BOOT", "BOOT", "BOOT").Concat(Repeat(100, "PING\r\n")
                .Select(m => { m.Timestamp = m.Timestamp.AddSeconds(1); return m; }));
            AnalysisResult stuck = Analyze(engine, messages);

            Assert.Same(stuck, raised);
            Assert.Equal(100, stuck.MessagesAnalyzed);
            // 99 gaps of 100 ms between the first and last PING.
            Assert.Equal(TimeSpan.FromMilliseconds(9900), stuck.TimeWindow);
            Assert.Equal(SystemState.Unstable, stuck.State);
            Assert.Equal(SystemState.Unstable, engine.GetCurrentState());
            Assert.Contains("Critical: Identical message repeated 100 times", Described(stuck.Detections));
            Assert.Equal("🔴 1 critical issue(s) detected requiring immediate attention.", stuck.Insights[0]);
            Assert.Equal("  • Identical message repeated 100 times", stuck.Insights[1]);
            Assert.Equal(new[] { "Check device firmware or reset device" }, stuck.Recommendations.Select(r => r.Action));
            Assert.Equal("Medium", stuck.Recommendations[0].Priority);
            Assert.Equal(new[] { "REPEATING" }, stuck.Recommendations[0].TriggeringRules);

            Assert.Equal(9, engine.GetRuleList().Count);
            engine.EnableRule("REPEATING", false);
            Assert.Contains("REPEATING: Repeating Message Detection (Disabled)", engine.GetRuleList());
            // Re-analyzes the retained messages without adding any. With REPEATING off nothing
            // else fires, so the state returns to Normal.
            AnalysisResult withoutRule = engine.AnalyzeNow();
            Assert.DoesNotContain(withoutRule.Detections, d => d.RuleId == "REPEATING");
            Assert.Equal(SystemState.Normal, withoutRule.State);
            Assert.Empty(withoutRule.Recommendations);

            engine.Clear();
            raised = null;
            Assert.Equal(SystemState.Unknown, engine.GetCurrentState());
            // With no messages, AnalysisCompleted is not raised and the state stays Unknown.
            AnalysisResult empty = engine.AnalyzeNow();
            Assert.Null(raised);
            Assert.Equal(SystemState.Unknown, empty.State);
            Assert.Equal(new[] { "No messages to analyze yet." }, empty.Insights);
        }

        [Fact]
        public void StateAndRecommendationsFollowTheDetections()
        {
            AnalysisResult quiet = Analyze(new LocalAnalysisEngine(), Rx(100, "A", "B", "C"));
            Assert.Empty(quiet.Detections);
            Assert.Equal(SystemState.Normal, quiet.State);
            Assert.Equal("Communication appears stable with no anomalies detected.", quiet.Insights[0]);
            Assert.Empty(quiet.Recommendations);

            // twelve one-byte messages that decoded to "?" (from 0xBF), with an 11 s gap: three critical detections and a warning
            var faulty = Repeat(12, "?");
            faulty.ForEach(m => m.RawData = new byte[] { 0xBF });
            // Shifts the last six by 11 s, so the gap after the sixth message is 11.6 s − 0.5 s =
            // 11.1 s, beyond the 10 s critical silence.
            faulty.Skip(6).ToList().ForEach(m => m.Timestamp = m.Timestamp.AddSeconds(11));
            AnalysisResult broken = Analyze(new LocalAnalysisEngine(), faulty);
            Assert.Equal(SystemState.Faulty, broken.State);
            Assert.Equal(new[] { "Check device connection and power", "Check device firmware or reset device",
                "Inspect physical connection and cable quality", "Verify serial parameters (data bits, stop bits, parity)" },
                broken.Recommendations.Select(r => r.Action));
            Assert.Equal(new[] { "High", "Medium", "High", "High" }, broken.Recommendations.Select(r => r.Priority));

            // a warning from a rule with no recommendation of its own: monitor
            AnalysisResult changed = Analyze(new LocalAnalysisEngine(), Rx(100, "<1231>", "<1232>", "<1233>", "<1234>", "<1235>",
                "<12345678901231>", "<12345678901232>", "<12345678901233>", "<12345678901234>", "<12345678901235>"));
            Assert.Equal(SystemState.Degraded, changed.State);
            Assert.Equal("Monitor communication for pattern changes", changed.Recommendations.Single().Action);
            Assert.Equal("Low", changed.Recommendations.Single().Priority);
            Assert.Contains("LENGTH_VAR", changed.Recommendations.Single().TriggeringRules);
            Assert.Equal("⚠ 1 warning(s) detected indicating potential issues.", changed.Insights[0]);

            // a warning with a recommendation of its own: no monitor recommendation beside it
            AnalysisResult repeated = Analyze(new LocalAnalysisEngine(), Repeat(6, "OK"));
            Assert.Equal(SystemState.Degraded, repeated.State);
            Assert.Equal("Check device firmware or reset device", repeated.Recommendations.Single().Action);
        }

        [Fact]
        public void SilenceIsAWarningAfterThreeSecondsAndCriticalAfterTen()
        {
            // The gaps are 3.0, 3.5 and 10.5 s. Exactly 3.0 s is not reported, and the TX message
            // still ends and starts a silence.
            var messages = AtIntervals(3000, 3500, 10500);
            messages[2].Direction = "TX";
            Assert.Equal(new[] { "Warning: Communication silence of 3.5 seconds detected", "Critical: Communication silence of 10.5 seconds detected" },
                Found(new SilenceDetectionRule(), messages));
        }

        [Fact]
        public void RepeatsAreAWarningFromFiveAndCriticalAboveTenCountingRxOnly()
        {
            // Runs of 4 A, 5 B, 10 C and 11 D. The TX message goes inside the D run, and the 11 D
            // messages still count as one run of 11.
            var messages = Repeat(4, "A").Concat(Repeat(5, "B")).Concat(Repeat(10, "C")).Concat(Repeat(11, "D")).ToList();
            messages.Insert(25, Message(0, new byte[] { 0x58 }, "TX"));
            Assert.Equal(new[] { "Warning: Identical message repeated 5 times", "Warning: Identical message repeated 10 times",
                "Critical: Identical message repeated 11 times" }, Found(new RepeatingMessageRule(), messages));
        }

        [Fact]
        public void FrequencyFlagsIrregularTimingAndARateChange()
        {
            var rule = new MessageFrequencyRule();
            Assert.Empty(Found(rule, AtIntervals(100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100)));
            // Intervals alternate 10 and 190 ms while the average stays near 100 ms.
            Assert.Equal(new[] { "Warning: Message timing is highly irregular" },
                Found(rule, AtIntervals(10, 190, 10, 190, 10, 190, 10, 190, 10, 190, 10)));
            // The interval steps from 100 ms to 250 ms partway through.
            Assert.Equal(new[] { "Info: Message rate changed significantly" },
                Found(rule, AtIntervals(100, 100, 100, 100, 100, 100, 250, 250, 250, 250, 250, 250)));
            // Nine messages are too few for the rule to report the same irregular timing.
            Assert.Empty(Found(rule, AtIntervals(10, 190, 10, 190, 10, 190, 10, 190).Take(9).ToList()));
        }

        [Fact]
        public void FramingFlagsMoreThanAFifthMalformedAndMoreThanThirtyPercentNullMessages()
        {
            var rule = new FramingErrorRule();
            // "WHY?" carries its '?' in its bytes and is not counted. Only the altered messages,
            // whose text no longer matches their bytes, are counted.
            var twoBad = Rx(100, "A", "B", "C", "D", "E", "F", "G", "H", "I", "WHY?");
            twoBad[0].TextContent = "A?";
            twoBad[1].TextContent = "B?";
            // 2 of 10 is exactly a fifth, which is not enough.
            Assert.Empty(Found(rule, twoBad));
            twoBad[2].TextContent = "C?";
            // The TX message does not count, so the result stays 3 of 10.
            twoBad.Add(Message(0, Encoding.ASCII.GetBytes("K?"), "TX"));
            Assert.Equal(new[] { "Critical: 3 of 10 messages appear malformed" }, Found(rule, twoBad));

            var nulls = Rx(100, "A", "B", "C", "D", "E", "F", "G", "H", "I", "J");
            for (int i = 0; i < 3; i++) nulls[i].RawData = new byte[] { 0x41, 0, 0 };
            // 3 of 10 messages with null bytes is exactly 30%, which is not enough. A fourth makes
            // 40%.
            Assert.Empty(Found(rule, nulls));
            nulls[3].RawData = new byte[] { 0x41, 0, 0 };
            Assert.Equal(new[] { "Warning: Excessive null bytes in messages" }, Found(rule, nulls));
        }

        [Fact]
        public void LengthFlagsWideVariationAboveFiveBytesAndAnAbruptChange()
        {
            var rule = new LengthVariationRule();
            string Bytes(int n) => new string('x', n);
            Assert.Equal(new[] { "Info: Message lengths vary significantly" },
                Found(rule, Rx(100, Enumerable.Range(0, 10).Select(i => Bytes(i % 2 == 0 ? 2 : 20)).ToArray())));
            // Lengths 1 and 9 average 5 bytes, which is not above five, so the wide spread goes
            // unreported.
            Assert.Empty(Found(rule, Rx(100, Enumerable.Range(0, 10).Select(i => Bytes(i % 2 == 0 ? 1 : 9)).ToArray())));
            Assert.Equal(new[] { "Warning: Message length changed abruptly" },
                Found(rule, Rx(100, Enumerable.Range(0, 10).Select(i => Bytes(i < 5 ? 6 : 14)).ToArray())));
        }

        [Fact]
        public void TimingFlagsBurstsAndPeriodicTraffic()
        {
            var rule = new TimingAnomalyRule();
            Assert.Equal(new[] { "Info: Periodic transmission pattern detected" },
                Found(rule, AtIntervals(100, 100, 100, 100, 100, 100, 100, 100, 100, 105, 95)));
            Assert.Equal(new[] { "Info: Detected burst transmission pattern" },
                Found(rule, AtIntervals(5, 5, 5, 5, 100, 200, 300, 400, 500, 600, 700)));
            Assert.Empty(Found(rule, AtIntervals(5, 5, 5, 50, 100, 200, 300, 400, 500, 600, 700)));
        }

        [Fact]
        public void ProtocolFindsMarkersAboveSeventyPercentAndTheEncoding()
        {
            var rule = new ProtocolStructureRule();
            // '<' starts 7 of 10 frames (70%), which is not enough. '>' ends all of them.
            var frames = Rx(100, "<AB>", "<AB>", "<AB>", "<AB>", "<AB>", "<AB>", "<AB>", "#AB>", "#AB>", "#AB>");
            Assert.Equal(new[] { "Info: Consistent end marker detected: 0x3E", "Info: ASCII text-based protocol detected" }, Found(rule, frames));
            // Now '<' starts 8 of 10 frames.
            frames[7] = frames[0];
            Assert.Equal(new[] { "Info: Consistent start marker detected: 0x3C", "Info: Consistent end marker detected: 0x3E",
                "Info: ASCII text-based protocol detected" }, Found(rule, frames));
            // The second byte, 0 to 9, is not printable text, so the traffic reads as binary.
            var binary = Enumerable.Range(0, 10).Select(i => Message(i * 100, new byte[] { 0x02, (byte)i, 0x01, 0x03 })).ToList();
            Assert.Equal(new[] { "Info: Consistent start marker detected: 0x02", "Info: Consistent end marker detected: 0x03",
                "Info: Binary protocol detected" }, Found(rule, binary));
        }

        [Fact]
        public void NoiseFlagsHighEntropyAndMostlyFragmentedMessages()
        {
            var rule = new NoiseDetectionRule();
            // Every byte value once gives the highest entropy, 8 bits per byte.
            byte[] everyByte = Enumerable.Range(0, 256).Select(b => (byte)b).ToArray();
            Assert.Equal(new[] { "Critical: High noise level detected in communication" },
                Found(rule, Enumerable.Range(0, 10).Select(i => Message(i * 100, everyByte)).ToList()));
            Assert.Equal(new[] { "Critical: High noise level detected in communication" }, Found(rule, Enumerable.Range(0, 10)
                .Select(i => Message(i * 100, Enumerable.Range(i * 64, 64).Select(b => (byte)(b * 97)).ToArray())).ToList()));
            // Five 1-byte messages out of ten is not a majority. Six in the next case is.
            Assert.Empty(Found(rule, Rx(100, "a", "b", "c", "d", "e", "ffff", "gggg", "hhhh", "iiii", "jjjj")));
            Assert.Equal(new[] { "Warning: Many fragmented short messages" },
                Found(rule, Rx(100, "a", "b", "c", "d", "e", "f", "gggg", "hhhh", "iiii", "jjjj")));
        }

        [Fact]
        public void BaudMismatchNeedsTwoOfFourIndicatorsAndGrowsMoreConfident()
        {
            var rule = new BaudRateMismatchRule();
            // ten RX messages with identical bytes, 100 ms apart.
            List<AnalyzedMessage> Received(params byte[] data) => Enumerable.Range(0, 10).Select(i => Message(i * 100, data)).ToList();

            Assert.Empty(rule.Evaluate(Received(0x01, 0x02)));
            // These bytes trigger two indicators, which is enough for a detection at 0.9
            // confidence.
            Assert.Equal(0.9, rule.Evaluate(Received(0x00, 0x01)).Single().Confidence, 3);
            var garbled = Received(0xFF, 0xFE, 0xFF, 0xFE);
            // Replacement characters as the text add to the garbled bytes, so all four indicators
            // fire.
            garbled.ForEach(m => m.TextContent = "\uFFFD\uFFFD\uFFFD");
            Detection detection = rule.Evaluate(garbled).Single();
            Assert.Equal("Critical", detection.Severity);
            Assert.Equal(1.0, detection.Confidence, 3);
            Assert.Equal(4, detection.Evidence["IndicatorsTriggered"]);
        }
    }
}
