using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SerialMonitor.Tests
{
    /// <summary>
    /// Each test opens its own window and, where it connects, its own device end. Tests share one
    /// port pair, so Window.cs turns off parallel test runs for the assembly.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void StartsWithTheListsFilledAndDisconnected()
        {
            using (var window = new Window())
            {
                Assert.Contains(Window.Port, window.Items("cmbComPort"));
                Assert.Equal("9600", window.Text("cmbBaudRate"));
                Assert.Equal("8", window.Text("cmbDataBits"));
                Assert.Equal("One", window.Text("cmbStopBits"));
                Assert.Equal("None", window.Text("cmbParity"));
                Assert.Equal("CR+LF (\\r\\n)", window.Text("cmbDelimiter"));
                Assert.Equal(Path.Combine(Application.StartupPath, "SerialLog.txt"), window.Text("txtLogPath"));
                Assert.Equal("Status: Disconnected", window.Text("lblStatus"));
            }
        }

        [Fact]
        public void ConnectsWithTheChosenSettingsAutoConnectsAndDisconnects()
        {
            using (var window = new Window())
            {
                window.Choose("cmbBaudRate", "19200");
                window.Choose("cmbStopBits", "Two");
                // Connect returns everything the device end held once at least one byte arrived,
                // so this checks the window sends exactly one "\r" on connecting.
                Assert.Equal("\r", window.Connect());
                Assert.Equal($"Status: Connected: {Window.Port} @ 19200 8-N-2", window.Text("lblStatus"));
                Assert.Contains("Modem Signals: CTS=False, DSR=False, CD=False, DTR=True, RTS=True", window.Logged("[INFO]"));
                // stty reports the port's real settings, so this checks that the baud rate and two
                // stop bits ("cstopb") reached the driver, not just the label. (.|\n)* is needed
                // because "." does not match a newline here.
                Assert.Matches(@"^speed 19200 baud;(.|\n)* cstopb ", PortSettings());
                // The settings combos stay locked while the port is open, and are unlocked again
                // after disconnecting.
                Assert.False(window.Get<ComboBox>("cmbBaudRate").Enabled);

                window.Click("btnConnect");
                Assert.Equal("Status: Disconnected", window.Text("lblStatus"));
                Assert.False(window.Get<SerialPort>("serialPort").IsOpen);
                Assert.True(window.Get<ComboBox>("cmbBaudRate").Enabled);

                // A pty keeps no parity or data bits; stubs/modem-lines.c lets it take them, as a real port does.
                window.Choose("cmbDataBits", "7");
                window.Choose("cmbParity", "Even");
                window.Check("chkAutoConnect", true);
                // Clearing the selection first makes choosing the same port a real change. With
                // auto-connect on, that alone connects without clicking Connect.
                window.Get<ComboBox>("cmbComPort").SelectedIndex = -1;
                window.Choose("cmbComPort", Window.Port);
                Assert.Equal($"Status: Connected: {Window.Port} @ 19200 7-E-2", window.Text("lblStatus"));
                // With auto-connect on, changing the baud rate while connected reconnects at the
                // new rate.
                window.Choose("cmbBaudRate", "115200");
                Assert.Equal($"Status: Connected: {Window.Port} @ 115200 7-E-2", window.Text("lblStatus"));
                Assert.StartsWith("speed 115200 baud;", PortSettings());
            }
        }

        private static string PortSettings()
        {
            // Reads the settings of the port the window opened, via the stty tool with all
            // settings shown (-a).
            var stty = Process.Start(new ProcessStartInfo("stty", "-a -F " + Window.Port) { RedirectStandardOutput = true, UseShellExecute = false });
            string settings = stty.StandardOutput.ReadToEnd();
            stty.WaitForExit();
            return settings;
        }

        [Fact]
        public void RefreshListsPortsAndConnectReportsNoPortChosenAndPortErrors()
        {
            // Once a file exists at this path, refresh lists it. Opening a plain file as a serial
            // port fails with "Inappropriate ioctl for device", which is the message asserted
            // below.
            const string notSerial = "/dev/ttyUSB98";
            using (var window = new Window())
            {
                window.Get<ComboBox>("cmbComPort").SelectedIndex = -1;
                Assert.Equal(new[] { "Error: Please select a COM port!" }, window.Answering(() => window.Click("btnConnect")));
                try
                {
                    File.WriteAllText(notSerial, "");
                    window.Click("btnRefresh");
                    Assert.Contains(notSerial, window.Items("cmbComPort"));
                    window.Choose("cmbComPort", notSerial);
                    string box = window.Answering(() => window.Click("btnConnect")).Single();
                    Assert.StartsWith("Port Error: Port error: Inappropriate ioctl for device", box);
                    Assert.Equal("Status: Port not accessible", window.Text("lblStatus"));
                }
                finally
                {
                    // Deleted in finally so a failed assertion does not leave the file behind to
                    // appear in later port lists.
                    File.Delete(notSerial);
                }
                window.Click("btnRefresh");
                Assert.DoesNotContain(notSerial, window.Items("cmbComPort"));
                // Each click on Refresh logs exactly one [INFO] line.
                Assert.Equal(2, window.Logged("[INFO]").Count(line => line == "COM ports refreshed"));
            }
        }

        [Fact]
        public void SendsWithTheChosenLineEndingsLogsTxAndFeedsTheLocalEngine()
        {
            using (var window = new Window())
            {
                var input = window.Get<TextBox>("txtSend");
                input.Text = "AT";
                Assert.Equal(new[] { "Error: Port is not connected!" }, window.Answering(() => window.Click("btnSend")));

                window.Connect();
                input.Text = "AT+VER";
                window.Click("btnSend");
                // By default only LF is appended: "AT+VER" is 6 characters plus "\n", giving 7
                // bytes. Clear-on-send is off, so the text stays in the box.
                Assert.Equal("AT+VER\n", window.DeviceReads(7));
                Assert.Equal("AT+VER", input.Text);

                window.Check("chkAppendCR", true);
                window.Check("chkAppendLF", false);
                window.Check("chkClearOnSend", true);
                input.Text = "AT+GPS";
                // OnKeyPress is protected, so it is called by reflection. Enter sends the text,
                // now with CR only: "AT+GPS\r" is 7 bytes.
                typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(input, new object[] { new KeyPressEventArgs('\r') });
                Assert.Equal("AT+GPS\r", window.DeviceReads(7));
                Assert.Equal("", input.Text);
                Assert.Equal(new[] { "AT+VER", "AT+GPS" }, window.Logged("[TX]"));

                window.Click("btnAnalyzeNow");
                // Both sent lines reach the local engine, so the analysis counts 2 messages.
                Assert.Contains("Analyzed 2 messages", window.Text("txtAISummary"));
            }
        }

        [Theory]
        [InlineData("CR (\\r)", "\r")]
        [InlineData("LF (\\n)", "\n")]
        [InlineData("CR+LF (\\r\\n)", "\r\n")]
        [InlineData("Space", " ")]
        [InlineData("Custom", "||")]
        public void ReceiveSplitsLinesOnTheChosenDelimiter(string delimiter, string separator)
        {
            using (var window = new Window())
            {
                window.Connect();
                window.Choose("cmbDelimiter", delimiter);
                // The custom text is set in every case, but only the "Custom" choice enables the
                // box.
                window.Get<TextBox>("txtCustomDelimiter").Text = "||";
                Assert.Equal(delimiter == "Custom", window.Get<TextBox>("txtCustomDelimiter").Enabled);

                // The trailing "$PA" has no delimiter after it and stays buffered. The next chunk
                // completes it as "$PART".
                window.DeviceSends($"$GPS,1{separator}$ACK{separator}$PA");
                Assert.Equal(new[] { "$GPS,1", "$ACK" }, window.Logged("[RX]"));
                window.DeviceSends($"RT{separator}");
                Assert.Equal(new[] { "$GPS,1", "$ACK", "$PART" }, window.Logged("[RX]"));
            }
        }

        public static IEnumerable<object[]> Packets()
        {
            var time = new byte[25];
            new byte[] { 0x3C, 0x00, 0x30, 0, 0, 0, 0, 26, 12, 10, 18, 46, 31 }.CopyTo(time, 0);
            time[24] = 0x3E;
            // The gps frame differs from time only in bytes 15 to 22. That changes the no-fix line
            // into the raw GPS data line.
            var gps = (byte[])time.Clone();
            new byte[] { 0x12, 0x34, 0x56, 0x78, 0x0A, 0x0B, 0x0C, 0x0D }.CopyTo(gps, 15);
            var info = new List<byte> { 0x3C, 0x00, 0x2C };
            info.AddRange(System.Text.Encoding.ASCII.GetBytes("HV,1.2;SV,3.4.5;PV,2;SN,VR123>"));
            const string waiting = "Waiting for protocol data...";

            yield return new object[] { time, null, "📅 DATE/TIME PACKET:\n  Time: 2026-12-10 18:46:31\n  GPS: No Fix / Searching\n" };
            yield return new object[] { gps, null, "📅 DATE/TIME PACKET:\n  Time: 2026-12-10 18:46:31\n  🌍 GPS Data Present:\n     Raw: 12 34 56 78 0A 0B 0C 0D\n" };
            yield return new object[] { info.ToArray(), "<\\0,HV,1.2;SV,3.4.5;PV,2;SN,VR123>", "ℹ\uFE0F DEVICE INFO:\n  Hardware Version: 1.2\n  Software Version: 3.4.5\n  Protocol Version: 2\n  Serial Number: VR123\n" };
            // The byte 0x00 followed by 0x38 ('8') prints as \0 then 8, which reads as "\08".
            yield return new object[] { new byte[] { 0x3C, 0x00, 0x38, 0x01, 0x07, 0x3E }, "<\\08\\x01\\x07>", "💚 HEARTBEAT:\n  Status: 01\n  Sequence: 07\n" };
            // Bytes outside the printable range print as \x escapes and decode as uppercase hex.
            yield return new object[] { new byte[] { 0x3C, 0x00, 0x38, 0x81, 0xFF, 0x3E }, "<\\08\\x81\\xFF>", "💚 HEARTBEAT:\n  Status: 81\n  Sequence: FF\n" };
            yield return new object[] { new byte[] { 0x3C, 0x01, 0x02, 0x03, 0x04, 0x3E }, null, "📦 COMMAND: 0x01 0x02\n  SubCmd: 0x03\n  Length: 6 bytes\n" };
            // A heartbeat that is too short, or one that lacks the closing 0x3E, decodes nothing,
            // and the view keeps its waiting text.
            yield return new object[] { new byte[] { 0x3C, 0x00, 0x38, 0x3E }, null, waiting };
            yield return new object[] { new byte[] { 0x3C, 0x00, 0x38, 0x01, 0x07, 0x00 }, null, waiting };
            // Tab, CR, LF and NUL print as C-style escapes. Because the first byte is not 0x3C,
            // nothing is decoded.
            yield return new object[] { new byte[] { 0x41, 0x09, 0x0D, 0x0A, 0x00, 0x7F }, "A\\t\\r\\n\\0\\x7F", waiting };
        }

        [Theory]
        [MemberData(nameof(Packets))]
        public void RawViewShowsEscapesAndHexAndDecodesProtocolFrames(byte[] packet, string raw, string decoded)
        {
            using (var window = new Window())
            {
                window.Connect();
                // With auto-split off, the whole packet becomes one [RX] line instead of being
                // split on the delimiter.
                window.Check("chkAutoSplit", false);
                window.DeviceSends(packet);

                // A null raw value interpolates as empty, so only the "(n bytes) " prefix is
                // checked.
                Assert.StartsWith($"({packet.Length} bytes) {raw}", window.Logged("[RX]").Single());
                Assert.Equal(new[] { BitConverter.ToString(packet).Replace("-", " ") }, window.Logged("[HEX]"));
                Assert.Equal(decoded, window.Text("txtDecoded"));
            }
        }

        [Fact]
        public void AutoSaveWritesToTheBrowsedPathSaveLogWritesTheLogAndClearLogEmptiesAll()
        {
            string autoSavePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            string savePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            using (var window = new Window())
            {
                window.Connect();
                // Browse opens a file dialog, which is answered with autoSavePath, and it shows no
                // message box.
                Assert.Empty(window.Answering(() => window.Click("btnBrowse"), autoSavePath));
                Assert.Equal(autoSavePath, window.Text("txtLogPath"));
                window.Check("chkAutoSave", true);
                window.Check("chkAutoSplit", false);
                window.DeviceSends(0x3C, 0x00, 0x38, 0x01, 0x07, 0x3E);
                // Auto-save is turned off before reading the file. The notice that auto-save was
                // disabled must not reach the file.
                window.Check("chkAutoSave", false);
                string saved = File.ReadAllText(autoSavePath);
                Assert.Contains("] [INFO] Auto-save enabled: " + autoSavePath + "\n", saved);
                Assert.Contains("] [HEX] 3C 00 38 01 07 3E\n", saved);
                Assert.DoesNotContain("Auto-save disabled", saved);

                Assert.Equal(new[] { "Success: Log saved successfully!" }, window.Answering(() => window.Click("btnSaveLog"), savePath));
                // The saved file holds exactly the log box text.
                Assert.Equal(window.Log, File.ReadAllText(savePath));

                window.Click("btnClearLog");
                // After clearing, only the clear notice remains in the log.
                Assert.Single(window.Log.Trim().Split('\n'));
                Assert.Equal(new[] { "Log and analysis buffers cleared" }, window.Logged("[INFO]"));
                Assert.Equal("Waiting for protocol data...", window.Text("txtDecoded"));
                // Clearing also empties the local engine's message buffer.
                Assert.Equal(0, window.Get<LocalAnalysisEngine>("localEngine").AnalyzeNow().MessagesAnalyzed);
            }
            File.Delete(autoSavePath);
            File.Delete(savePath);
        }

        [Fact]
        public void AnalyzeNowShowsTheLocalDiagnosis()
        {
            using (var window = new Window())
            {
                // With AI off, only the local engine's result fills the analysis views.
                window.Check("chkEnableAI", false);
                window.Connect();
                // Twelve identical lines; the expected texts below count all 12 as one repeated
                // message.
                for (int i = 0; i < 12; i++)
                {
                    window.DeviceSends("PING\r\n");
                }
                window.Click("btnAnalyzeNow");

                string summary = window.Text("txtAISummary");
                Assert.StartsWith("📊 LOCAL ANALYSIS ENGINE", summary);
                Assert.Contains("🔴 1 critical issue(s) detected requiring immediate attention.", summary);
                Assert.Contains("Analyzed 12 messages over", summary);
                Assert.Contains("🔴 Identical message repeated 12 times", window.Items("lstAIPatterns"));
                Assert.Contains("• Repeating Message Detection", window.Text("txtAIAssessment"));
                Assert.Equal("Unstable", window.Text("lblAIHealthValue"));
                Assert.Equal(new[] { "--- Local Engine Recommendations ---", "► Check device firmware or reset device",
                    "   → Device appears stuck in a loop sending identical messages", "   Rules: REPEATING" }, window.Items("lstAIRecommendations"));
            }
        }
    }
}
