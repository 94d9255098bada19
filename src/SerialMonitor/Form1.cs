/*
 * Acts as a serial terminal window that opens one reusable SerialPort from the combo-box settings
 * and lets the user send typed text with optional CR and LF. Received bytes arrive on the port's
 * event thread and are queued to the UI thread with BeginInvoke. There ProcessReceivedData logs
 * them, either split into messages by a delimiter or as escaped text plus hex, and decodes frames
 * that start with '<'. Every chunk, received or sent, is also passed to the two analysis engines,
 * whose results come back through events and are drawn into the same analysis panel, so the latest
 * report from either engine is the one on screen. The receiveBuffer field carries a partial
 * message from one receive to the next. The isAutoSaving and logFilePath fields decide whether
 * AppendLog also writes each line to disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SerialMonitor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created once in the constructor and reconfigured on every connect; its DataReceived
        /// handler is subscribed only once, so reconnecting never doubles the handler.
        /// </summary>
        private SerialPort serialPort;
        /// <summary>
        /// Holds the unfinished tail of received text between receive calls in auto-split mode;
        /// Clear Log empties it so an old tail cannot prefix new data.
        /// </summary>
        private StringBuilder receiveBuffer;
        /// <summary>
        /// Target file for AppendLog while auto-saving; set to a default in InitializeUI and
        /// replaced only by the Browse dialog.
        /// </summary>
        private string logFilePath;
        /// <summary>
        /// Mirrors the Auto-Save checkbox; AppendLog resets it to false when a file write fails.
        /// </summary>
        private bool isAutoSaving;
        private AIAnalysisEngine aiEngine;
        private LocalAnalysisEngine localEngine;

        public Form1()
        {
            // Creates the designer controls first, because every step below and InitializeUI touch
            // them.
            InitializeComponent();
            serialPort = new SerialPort();
            receiveBuffer = new StringBuilder();
            // SerialPort raises DataReceived on a secondary thread, which is why the handler hands
            // work to the UI thread.
            serialPort.DataReceived += SerialPort_DataReceived;
            
            // Initialize Cloud AI Engine (optional - for future use)
            aiEngine = new AIAnalysisEngine();
            // Insights may be raised off the UI thread; the handler marshals them before touching
            // controls.
            aiEngine.InsightGenerated += AiEngine_InsightGenerated;
            
            // Initialize Local Analysis Engine (PRIMARY)
            localEngine = new LocalAnalysisEngine();
            // Local results are drawn through the same marshalling path as the insights above.
            localEngine.AnalysisCompleted += LocalEngine_AnalysisCompleted;
            
            // Runs last so the combo boxes exist and the engines are wired before any selection
            // events fire.
            InitializeUI();
        }

        /// <summary>
        /// Expects a frame of byte 0 '&lt;', byte 1 command, byte 2 sub-command, and a last byte of
        /// '&gt;'. Returns readable lines, or a message starting with "Invalid" that the caller
        /// tests by prefix to reject the frame.
        /// </summary>
        private string DecodeProtocolMessage(byte[] data)
        {
            // Frames shorter than six bytes are rejected even when both markers are present, so
            // every branch below can read bytes 3 and 4.
            if (data == null || data.Length < 6)
            {
                return "Invalid message (too short)";
            }

            // Verify it starts with < and ends with >
            if (data[0] != (byte)'<' || data[data.Length - 1] != (byte)'>')
            {
                return "Invalid message (missing < > markers)";
            }

            StringBuilder result = new StringBuilder();

            // These two bytes select the branch below; any pair not matched falls through to the
            // generic dump.
            byte cmd = data[1];
            byte subCmd = data[2];

            // Date/Time packet (00 30)
            if (cmd == 0x00 && subCmd == 0x30 && data.Length >= 25)
            {
                result.AppendLine("📅 DATE/TIME PACKET:");
                
                // Extract date/time fields
                if (data.Length > 11)
                {
                    // Only reached with at least 25 bytes, so bytes 7 to 12 exist. The year byte
                    // is an offset from 2000, and fields are zero-padded, so a month byte of 3
                    // prints as 03.
                    int year = 2000 + data[7];
                    int month = data[8];
                    int day = data[9];
                    int hour = data[10];
                    int minute = data[11];
                    int second = data.Length > 12 ? data[12] : 0;
                    
                    result.AppendLine($"  Time: {year:D4}-{month:D2}-{day:D2} {hour:D2}:{minute:D2}:{second:D2}");
                }
                
                // GPS data starts at byte 15
                if (data.Length > 23)
                {
                    bool hasGPS = false;
                    // Checks bytes 15 to 22 inclusive; any non-zero byte counts as GPS present,
                    // and all zeros means no fix.
                    for (int i = 15; i < 23; i++)
                    {
                        if (data[i] != 0x00) { hasGPS = true; break; }
                    }
                    
                    if (hasGPS)
                    {
                        result.AppendLine($"  🌍 GPS Data Present:");
                        // Prints those same eight bytes as space-separated hex, with
                        // BitConverter's dashes replaced.
                        result.AppendLine($"     Raw: {BitConverter.ToString(data, 15, 8).Replace("-", " ")}");
                    }
                    else
                    {
                        result.AppendLine($"  GPS: No Fix / Searching");
                    }
                }
            }
            // Device Information (00 2C)
            else if (cmd == 0x00 && subCmd == 0x2C)
            {
                result.AppendLine("ℹ\uFE0F DEVICE INFO:");
                
                // Extract ASCII portion
                StringBuilder asciiPart = new StringBuilder();
                // Skips the marker and both command bytes at the front and the closing '>',
                // keeping only printable ASCII 32 to 126, so binary bytes vanish and the text
                // around them joins up.
                for (int i = 3; i < data.Length - 1; i++)
                {
                    if (data[i] >= 32 && data[i] <= 126)
                    {
                        asciiPart.Append((char)data[i]);
                    }
                }
                
                string info = asciiPart.ToString();
                
                // Parse common fields
                if (info.Contains("HV,"))
                {
                    // Fields are parsed only when "HV," appears somewhere. Splitting on ';' turns
                    // "HV,1.2;SV,3.4" into two lines, Hardware Version 1.2 and Software Version
                    // 3.4. Parts with no known prefix are dropped, and a part holding two prefixes
                    // is reported under the first matched.
                    string[] parts = info.Split(';');
                    foreach (var part in parts)
                    {
                        if (part.Contains("HV,"))
                            result.AppendLine($"  Hardware Version: {part.Replace("HV,", "")}");
                        else if (part.Contains("SV,"))
                            result.AppendLine($"  Software Version: {part.Replace("SV,", "")}");
                        else if (part.Contains("PV,"))
                            result.AppendLine($"  Protocol Version: {part.Replace("PV,", "")}");
                        else if (part.Contains("SN,"))
                            result.AppendLine($"  Serial Number: {part.Replace("SN,", "")}");
                    }
                }
            }
            // Heartbeat (00 38)
            else if (cmd == 0x00 && subCmd == 0x38)
            {
                result.AppendLine("💚 HEARTBEAT:");
                // Always true here given the six-byte minimum, so status and sequence come from
                // bytes 3 and 4 as two-digit hex.
                if (data.Length > 4)
                {
                    result.AppendLine($"  Status: {data[3]:X2}");
                    result.AppendLine($"  Sequence: {data[4]:X2}");
                }
            }
            // Generic command
            else
            {
                // Unknown frames show both command bytes, byte 3 and the total length, e.g.
                // "Length: 9 bytes".
                result.AppendLine($"📦 COMMAND: 0x{cmd:X2} 0x{subCmd:X2}");
                if (data.Length > 3)
                {
                    result.AppendLine($"  SubCmd: 0x{data[3]:X2}");
                }
                result.AppendLine($"  Length: {data.Length} bytes");
            }

            return result.ToString();
        }

        /// <summary>
        /// Fills the combo boxes and sets defaults. Ports are listed first, and that selection
        /// raises cmbComPort_SelectedIndexChanged, which connects only if Auto-Connect is checked;
        /// the box starts unchecked.
        /// </summary>
        private void InitializeUI()
        {
            // Populate COM ports
            RefreshComPorts();

            // Populate baud rates
            cmbBaudRate.Items.AddRange(new object[] { 
                "1200", "2400", "4800", "9600", "19200", 
                "38400", "57600", "115200", "230400", "460800", "921600"
            });
            cmbBaudRate.SelectedIndex = 3; // Default 9600

            // Populate data bits
            cmbDataBits.Items.AddRange(new object[] { "5", "6", "7", "8" });
            cmbDataBits.SelectedIndex = 3; // Default 8

            // Populate stop bits
            cmbStopBits.Items.AddRange(Enum.GetNames(typeof(StopBits)));
            // GetNames lists names in ascending value order, None, One, Two, OnePointFive, so
            // index 1 is One.
            cmbStopBits.SelectedIndex = 1; // Default One

            // Populate parity
            cmbParity.Items.AddRange(Enum.GetNames(typeof(Parity)));
            // Parity names come out as None, Odd, Even, Mark, Space, so index 0 is None.
            cmbParity.SelectedIndex = 0; // Default None

            // Populate delimiters
            cmbDelimiter.Items.AddRange(new object[] { "CR (\\r)", "LF (\\n)", "CR+LF (\\r\\n)", "Space", "Custom" });
            // These labels must match GetDelimiter's case strings exactly; any other text falls
            // back to CR+LF there.
            cmbDelimiter.SelectedIndex = 2; // Default CR+LF

            // Set default log path
            logFilePath = Path.Combine(Application.StartupPath, "SerialLog.txt");
            txtLogPath.Text = logFilePath;

            UpdateStatus("Disconnected", Color.Red);
        }

        private void RefreshComPorts()
        {
            // Clearing first avoids duplicate entries on refresh. With no ports found the list
            // stays empty and ConnectToPort refuses to run.
            cmbComPort.Items.Clear();
            string[] ports = SerialPort.GetPortNames();
            if (ports.Length > 0)
            {
                cmbComPort.Items.AddRange(ports);
                // Setting the index raises the selection event, so with Auto-Connect checked a
                // refresh can connect straight away.
                cmbComPort.SelectedIndex = 0;
            }
            else
            {
                MessageBox.Show("No COM ports detected!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void UpdateStatus(string status, Color color)
        {
            lblStatus.Text = "Status: " + status;
            lblStatus.ForeColor = color;
        }

        private void cmbComPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Connects as soon as a port is chosen; ConnectToPort closes an already-open port
            // before reopening.
            if (chkAutoConnect.Checked && cmbComPort.SelectedIndex >= 0)
            {
                ConnectToPort();
            }
        }

        private void cmbBaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Applies a new baud rate by closing and reopening, but only while a port is open and
            // Auto-Connect is checked.
            if (chkAutoConnect.Checked && serialPort.IsOpen)
            {
                DisconnectFromPort();
                ConnectToPort();
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // The same button toggles between connecting and disconnecting based on the live port
            // state.
            if (!serialPort.IsOpen)
            {
                ConnectToPort();
            }
            else
            {
                DisconnectFromPort();
            }
        }

        /// <summary>
        /// Validates the selection, closes any open port, applies every setting, opens, waits
        /// briefly, raises DTR and RTS, discards stale bytes, logs the modem lines, locks the
        /// setting controls and sends one test byte. Exceptions are sorted by type:
        /// UnauthorizedAccessException when another process holds the port, IOException when the
        /// port is gone, anything else generically.
        /// </summary>
        private void ConnectToPort()
        {
            try
            {
                if (cmbComPort.SelectedIndex < 0)
                {
                    MessageBox.Show("Please select a COM port!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string selectedPort = cmbComPort.SelectedItem.ToString();

                // Ensure port is NOT open
                if (serialPort != null && serialPort.IsOpen)
                {
                    // The 500 ms pause after Close gives the driver time to release the port
                    // before Open below.
                    AppendLog("[WARNING] Port already open, closing first...", Color.Orange);
                    try
                    {
                        serialPort.Close();
                        Thread.Sleep(500);
                    }
                    catch { }
                }

                AppendLog($"[INFO] Attempting to open {selectedPort}...", Color.Blue);

                // Configure port
                serialPort.PortName = selectedPort;
                // The combos are DropDownList style, so these values always come from the lists
                // filled in InitializeUI and parse without error.
                serialPort.BaudRate = int.Parse(cmbBaudRate.SelectedItem.ToString());
                serialPort.DataBits = int.Parse(cmbDataBits.SelectedItem.ToString());
                // Enum.Parse accepts the same names GetNames produced, so the round trip always
                // matches.
                serialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), cmbStopBits.SelectedItem.ToString());
                serialPort.Parity = (Parity)Enum.Parse(typeof(Parity), cmbParity.SelectedItem.ToString());
                
                // Set handshaking - NONE (important for most embedded devices)
                serialPort.Handshake = Handshake.None;
                
                // Disable DTR/RTS initially - some USB serial converters need this
                serialPort.DtrEnable = false;
                // Both lines are held low during Open and raised afterwards in a separate,
                // tolerated step.
                serialPort.RtsEnable = false;
                
                // Set timeouts
                serialPort.ReadTimeout = 500;
                // These 500 ms limits apply to blocking reads and writes; a write that cannot
                // finish throws TimeoutException.
                serialPort.WriteTimeout = 500;
                
                // Set buffer sizes
                serialPort.ReadBufferSize = 4096;
                serialPort.WriteBufferSize = 2048;
                // That one-byte-per-char mapping lets later GetBytes calls recover the exact
                // received bytes for hex display, decoding and the engines.
                serialPort.Encoding = Encoding.GetEncoding(28591); // Latin-1: every byte 0-255 stands as one char

                // Open port
                serialPort.Open();
                
                // Give port time to stabilize
                Thread.Sleep(100);
                
                // Open normally throws on failure; this extra check covers a port that reports
                // closed without an exception.
                if (!serialPort.IsOpen)
                {
                    AppendLog($"[ERROR] Port failed to open!", Color.Red);
                    UpdateStatus("Connection failed - port did not open", Color.Red);
                    MessageBox.Show("Port failed to open!\nTry selecting a different port.", "Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                AppendLog($"[INFO] Port {selectedPort} opened successfully", Color.Blue);
                
                // Try to enable DTR/RTS after opening (some devices need this)
                try
                {
                    // Each line is raised with a 50 ms pause so the device sees DTR before RTS; a
                    // failure here is logged but does not abort the connection.
                    serialPort.DtrEnable = true;
                    Thread.Sleep(50);
                    serialPort.RtsEnable = true;
                    Thread.Sleep(50);
                    AppendLog($"[INFO] DTR and RTS enabled", Color.Blue);
                }
                catch (Exception dtrEx)
                {
                    AppendLog($"[WARNING] Could not set DTR/RTS: {dtrEx.Message}", Color.Orange);
                }
                
                // Clear any old data in buffers
                try
                {
                    // Drops anything buffered before this point, so the first logged RX is data
                    // sent after connecting.
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    AppendLog($"[INFO] Input/Output buffers cleared", Color.Blue);
                }
                catch { }
                
                // Check modem signals (indicates if device is connected)
                try
                {
                    bool cts = serialPort.CtsHolding;
                    bool dsr = serialPort.DsrHolding;
                    bool cd = serialPort.CDHolding;
                    bool dtr = serialPort.DtrEnable;
                    bool rts = serialPort.RtsEnable;
                    
                    AppendLog($"[INFO] Modem Signals: CTS={cts}, DSR={dsr}, CD={cd}, DTR={dtr}, RTS={rts}", Color.Blue);
                    
                    // All three inputs low only produces warnings; the connection still goes
                    // ahead.
                    if (!cts && !dsr && !cd)
                    {
                        AppendLog($"[WARNING] No modem control signals detected", Color.Orange);
                        AppendLog($"[WARNING] Device may not be connected/powered, or may be USB virtual COM", Color.Orange);
                    }
                }
                catch (Exception modemEx)
                {
                    AppendLog($"[WARNING] Could not read modem signals: {modemEx.Message}", Color.Orange);
                }

                btnConnect.Text = "Disconnect";
                btnConnect.BackColor = Color.LightCoral;
                
                // Builds a short line summary from the first letter of the parity name and the
                // stop-bit enum's numeric value, e.g. "9600 8-N-1".
                string parityStr = serialPort.Parity.ToString().Substring(0, 1);
                string statusText = $"{serialPort.BaudRate} {serialPort.DataBits}-{parityStr}-{(int)serialPort.StopBits}";
                UpdateStatus($"Connected: {selectedPort} @ {statusText}", Color.Green);

                // Disable controls
                cmbComPort.Enabled = false;
                // Settings stay locked while open so the controls always match the live port;
                // DisconnectFromPort unlocks them.
                cmbBaudRate.Enabled = false;
                cmbDataBits.Enabled = false;
                cmbStopBits.Enabled = false;
                cmbParity.Enabled = false;
                btnRefresh.Enabled = false;

                AppendLog($"[INFO] Port {selectedPort} connected at {statusText}", Color.Blue);
                AppendLog($"[INFO] Ready to receive data - waiting...", Color.Blue);
                AppendLog($"[INFO] Send data from your device now", Color.Blue);
                
                // Force a test write to verify TX is working
                try
                {
                    // Sends a single CR; it is not logged as TX and not passed to either engine.
                    serialPort.Write("\r");
                    AppendLog($"[INFO] Test byte sent - verifying TX capability", Color.Blue);
                }
                catch (Exception testEx)
                {
                    AppendLog($"[WARNING] Cannot send data: {testEx.Message}", Color.Orange);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Shown when Open is refused because another program already holds the port.
                MessageBox.Show(
                    "Access denied to " + cmbComPort.SelectedItem + "!\n\n" +
                    "The port is being used by another application.\n\n" +
                    "Close these if open:\n" +
                    "- Docklight\n" +
                    "- PuTTY\n" +
                    "- Arduino IDE\n" +
                    "- Tera Term\n" +
                    "- Any other serial program\n\n" +
                    "Then try again.",
                    "Port In Use", MessageBoxButtons.OK, MessageBoxIcon.Error);
                UpdateStatus("Port locked by another program", Color.Red);
                AppendLog($"[ERROR] Port in use - close other serial programs!", Color.Red);
            }
            catch (IOException ioex)
            {
                MessageBox.Show($"Port error: {ioex.Message}\n\nThe port may have been disconnected.\nClick 'Refresh' to update the port list.", 
                    "Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                UpdateStatus("Port not accessible", Color.Red);
                AppendLog($"[ERROR] Port not accessible: {ioex.Message}", Color.Red);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Connection error: {ex.Message}\n\nType: {ex.GetType().Name}", 
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                UpdateStatus("Connection failed", Color.Red);
                AppendLog($"[ERROR] {ex.GetType().Name}: {ex.Message}", Color.Red);
            }
        }

        /// <summary>
        /// Lowers DTR and RTS, discards buffers and closes. The button, status and controls are
        /// reset even when no port was open, so it also works as a plain UI reset.
        /// </summary>
        private void DisconnectFromPort()
        {
            try
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    AppendLog("[INFO] Disconnecting...", Color.Blue);
                    
                    // Disable DTR/RTS before closing (clean shutdown)
                    try
                    {
                        serialPort.DtrEnable = false;
                        serialPort.RtsEnable = false;
                        Thread.Sleep(50);
                    }
                    catch { }
                    
                    // Clear buffers
                    try
                    {
                        serialPort.DiscardInBuffer();
                        serialPort.DiscardOutBuffer();
                    }
                    catch { }
                    
                    serialPort.Close();
                }

                btnConnect.Text = "Connect";
                btnConnect.BackColor = Color.LightGreen;
                UpdateStatus("Disconnected", Color.Red);

                // Enable controls
                cmbComPort.Enabled = true;
                cmbBaudRate.Enabled = true;
                cmbDataBits.Enabled = true;
                cmbStopBits.Enabled = true;
                cmbParity.Enabled = true;
                btnRefresh.Enabled = true;

                AppendLog("[INFO] Disconnected successfully", Color.Blue);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error disconnecting: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                AppendLog($"[ERROR] Disconnect error: {ex.Message}", Color.Red);
            }
        }

        /// <summary>
        /// Runs on the port's event thread. It reads everything buffered as one string and queues
        /// it to the UI thread, so this thread never waits on the UI.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The port may have closed between the event being raised and this read.
                if (!serialPort.IsOpen) return;
                
                // Quick check to avoid blocking if data isn't really there
                if (serialPort.BytesToRead == 0)
                    return;

                // ReadExisting returns whatever has arrived so far, so one device message can be
                // split across several calls; auto-split mode reassembles them through
                // receiveBuffer.
                string data = serialPort.ReadExisting();
                
                if (string.IsNullOrEmpty(data))
                    return;

                // Invoke on UI thread without blocking
                if (InvokeRequired)
                {
                    // Each chunk is captured in its own closure and queued in arrival order.
                    BeginInvoke(new Action(() => ProcessReceivedData(data)));
                }
                else
                {
                    ProcessReceivedData(data);
                }
            }
            catch (TimeoutException)
            {
                // Timeout is expected sometimes
            }
            catch (InvalidOperationException)
            {
                // Port may have closed
            }
            catch (Exception ex)
            {
                // Reporting is itself guarded, since the form may be closing while this thread
                // runs.
                try
                {
                    if (InvokeRequired)
                    {
                        BeginInvoke(new Action(() => 
                            AppendLog($"[ERROR] RX error: {ex.Message}", Color.Red)));
                    }
                    else
                    {
                        AppendLog($"[ERROR] RX error: {ex.Message}", Color.Red);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Passes the chunk to the engines, then either splits it into
        /// delimited messages or logs it as escaped text and hex with a protocol decode, and
        /// flashes the status label.
        /// </summary>
        private void ProcessReceivedData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;
            
            // Flash status bar to show RX activity
            try { lblStatus.ForeColor = Color.Orange; } catch { }

            // Add to AI engine (cloud-based)
            if (chkEnableAI.Checked)
            {
                try
                {
                    // The first engine gets data only while its checkbox is ticked; the local
                    // engine below gets every chunk.
                    byte[] rawBytes = serialPort.Encoding.GetBytes(data);
                    aiEngine.AddMessage(DateTime.Now, "RX", data, rawBytes);
                }
                catch { }
            }
            
            // Add to LOCAL analysis engine (PRIMARY for offline)
            try
            {
                byte[] rawBytes = serialPort.Encoding.GetBytes(data);
                localEngine.AddMessage(DateTime.Now, "RX", rawBytes, data);
            }
            catch { }

            // Add to buffer if auto-split
            if (chkAutoSplit.Checked)
            {
                // The new chunk is added to the leftover tail first, so a message split across
                // reads is joined before splitting.
                receiveBuffer.Append(data);
                string delimiter = GetDelimiter();
                
                // Check if we have complete messages
                string bufferContent = receiveBuffer.ToString();
                string[] messages;
                
                if (!string.IsNullOrEmpty(delimiter))
                {
                    // StringSplitOptions.None keeps empty pieces, so the last element is always
                    // the text after the final delimiter. With CR+LF, "abc\r\nde" gives "abc" to
                    // log and "de" to keep.
                    messages = bufferContent.Split(new string[] { delimiter }, StringSplitOptions.None);
                }
                else
                {
                    // An empty custom delimiter treats the whole buffer as one complete message
                    // and keeps nothing.
                    messages = new string[] { bufferContent, string.Empty };
                }

                for (int i = 0; i < messages.Length - 1; i++)
                {
                    // Empty pieces are skipped except with CR+LF, where "a\r\n\r\nb" logs "a" and
                    // then a blank message.
                    if (!string.IsNullOrEmpty(messages[i]) || delimiter == "\r\n")
                    {
                        AppendLog($"[RX] {messages[i]}", Color.Yellow);
                    }
                }

                // Keep the last incomplete message in buffer
                receiveBuffer.Clear();
                if (messages.Length > 0)
                {
                    // Only the last piece is kept, so a chunk ending exactly on a delimiter leaves
                    // the buffer empty.
                    receiveBuffer.Append(messages[messages.Length - 1]);
                }
            }
            else
            {
                // Always decode and show raw data for debugging
                byte[] bytes = serialPort.Encoding.GetBytes(data);
                // Builds two views of the same bytes: printable text with escapes, and spaced hex.
                // Bytes 3C 41 0D become "<A\r" and "3C 41 0D".
                StringBuilder sb = new StringBuilder();
                StringBuilder hexSb = new StringBuilder();
                
                foreach (byte b in bytes)
                {
                    if (b >= 32 && b <= 126)
                        sb.Append((char)b);
                    else if (b == 13) sb.Append("\\r");
                    else if (b == 10) sb.Append("\\n");
                    else if (b == 9) sb.Append("\\t");
                    else if (b == 0) sb.Append("\\0");
                    else sb.Append($"\\x{b:X2}");
                    hexSb.Append($"{b:X2} ");
                }
                
                AppendLog($"[RX] ({bytes.Length} bytes) {sb}", Color.Yellow);
                AppendLog($"[HEX] {hexSb.ToString().TrimEnd()}", Color.Khaki);
                
                // DECODE PROTOCOL - Parse and display protocol structure
                if (bytes.Length > 0 && bytes[0] == 0x3C)
                {
                    try
                    {
                        string decoded = DecodeProtocolMessage(bytes);
                        // Rejected frames leave the previous decode on screen instead of replacing
                        // it.
                        if (!decoded.StartsWith("Invalid"))
                        {
                            UpdateDecodedDisplay(decoded);
                        }
                    }
                    catch { }
                }
            }
            
            // Reset status after 100ms
            System.Threading.Timer statusTimer = null;
            // A one-shot timer fires once after 100 ms, and Timeout.Infinite stops it repeating.
            // It is declared before assignment so the callback can dispose it. The callback runs
            // on a pool thread, so InvokeRequired is true and green is restored only if the port
            // is still open.
            statusTimer = new System.Threading.Timer(
                delegate(object obj) {
                    try
                    {
                        if (InvokeRequired)
                        {
                            BeginInvoke(new Action(() => {
                                if (serialPort != null && serialPort.IsOpen)
                                    lblStatus.ForeColor = Color.Green;
                            }));
                        }
                    }
                    catch { }
                    finally
                    {
                        statusTimer?.Dispose();
                    }
                },
                null, 100, Timeout.Infinite);
        }

        /// <summary>
        /// Maps the combo label to the delimiter text. Custom returns the box text as typed, so it
        /// can be several characters or empty.
        /// </summary>
        private string GetDelimiter()
        {
            string selection = cmbDelimiter.SelectedItem.ToString();
            switch (selection)
            {
                case "CR (\\r)": return "\r";
                case "LF (\\n)": return "\n";
                case "CR+LF (\\r\\n)": return "\r\n";
                case "Space": return " ";
                case "Custom": return txtCustomDelimiter.Text;
                default: return "\r\n";
            }
        }

        /// <summary>
        /// Must run on the UI thread. Moving the empty selection to the end before setting
        /// SelectionColor makes only the new line take that color. Timestamps carry milliseconds.
        /// </summary>
        private void AppendLog(string message, Color color)
        {
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string logEntry = $"[{timestamp}] {message}";

            txtLog.SelectionStart = txtLog.TextLength;
            txtLog.SelectionLength = 0;
            txtLog.SelectionColor = color;
            txtLog.AppendText(logEntry + Environment.NewLine);
            txtLog.ScrollToCaret();

            // Auto-save to file
            if (isAutoSaving)
            {
                try
                {
                    // The file receives the same timestamped line without color; AppendAllText
                    // creates the file if it is missing.
                    File.AppendAllText(logFilePath, logEntry + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    // The flag is cleared before unchecking, so the CheckedChanged handler's own
                    // AppendLog call does not try the file again.
                    isAutoSaving = false;
                    chkAutoSave.Checked = false;
                    MessageBox.Show($"Error saving log: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (!serialPort.IsOpen)
            {
                MessageBox.Show("Port is not connected!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // The log shows the text without the appended CR or LF, while the engines receive
                // the bytes actually written, terminators included.
                string dataToSend = txtSend.Text;

                if (chkAppendCR.Checked)
                    dataToSend += "\r";
                if (chkAppendLF.Checked)
                    dataToSend += "\n";

                serialPort.Write(dataToSend);
                AppendLog($"[TX] {txtSend.Text}", Color.White);
                
                // Add TX message to cloud AI engine
                if (chkEnableAI.Checked)
                {
                    try
                    {
                        byte[] rawBytes = serialPort.Encoding.GetBytes(dataToSend);
                        aiEngine.AddMessage(DateTime.Now, "TX", txtSend.Text, rawBytes);
                    }
                    catch { }
                }
                
                // Add TX message to LOCAL analysis engine (PRIMARY for offline)
                try
                {
                    byte[] rawBytes = serialPort.Encoding.GetBytes(dataToSend);
                    localEngine.AddMessage(DateTime.Now, "TX", rawBytes, txtSend.Text);
                }
                catch { }

                // Runs only after a successful write, so on an exception the text stays for a
                // retry.
                if (chkClearOnSend.Checked)
                    txtSend.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error sending data: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClearLog_Click(object sender, EventArgs e)
        {
            // Clears the partial-message buffer and both engines as well as the visible text, so
            // analysis restarts from an empty history.
            txtLog.Clear();
            receiveBuffer.Clear();
            
            // Clear AI engine buffer
            aiEngine.Clear();
            
            // Clear local analysis engine
            localEngine.Clear();
            
            // Clear decoded display
            if (txtDecoded != null)
            {
                txtDecoded.Text = "Waiting for protocol data...";
            }
            
            AppendLog("[INFO] Log and analysis buffers cleared", Color.Blue);
        }

        private void btnSaveLog_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveDialog = new SaveFileDialog
                {
                    Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*",
                    DefaultExt = "txt",
                    FileName = $"SerialLog_{DateTime.Now:yyyyMMdd_HHmmss}.txt"
                };

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    // Saves the visible plain text only; colors are lost.
                    File.WriteAllText(saveDialog.FileName, txtLog.Text);
                    MessageBox.Show("Log saved successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving log: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void chkAutoSave_CheckedChanged(object sender, EventArgs e)
        {
            // Also fires when AppendLog unchecks the box after a write failure, which logs the
            // disabled notice.
            isAutoSaving = chkAutoSave.Checked;
            if (isAutoSaving)
            {
                AppendLog($"[INFO] Auto-save enabled: {logFilePath}", Color.Blue);
            }
            else
            {
                AppendLog("[INFO] Auto-save disabled", Color.Blue);
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog
            {
                Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*",
                DefaultExt = "txt",
                FileName = Path.GetFileName(logFilePath)
            };

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // Only changes where later lines go; lines already written stay in the old file.
                logFilePath = saveDialog.FileName;
                txtLogPath.Text = logFilePath;
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshComPorts();
            AppendLog("[INFO] COM ports refreshed", Color.Blue);
        }

        private void cmbDelimiter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The custom text box is editable only while "Custom" is selected.
            txtCustomDelimiter.Enabled = (cmbDelimiter.SelectedItem.ToString() == "Custom");
        }

        private void txtSend_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter arrives as '\r'; marking it handled keeps the TextBox from processing the key
            // before the send runs.
            if (e.KeyChar == '\r' && chkSendOnEnter.Checked)
            {
                e.Handled = true;
                btnSend_Click(sender, e);
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes the port before disposing it so no further DataReceived events are raised.
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
            serialPort.Dispose();
        }

        private void btnAnalyzeNow_Click(object sender, EventArgs e)
        {
            // Trigger local analysis immediately
            localEngine.AnalyzeNow();
        }

        private void LocalEngine_AnalysisCompleted(object sender, AnalysisResult result)
        {
            // Update UI on main thread
            if (InvokeRequired)
            {
                // Marshals to the UI thread without blocking the engine's thread.
                BeginInvoke(new Action(() => UpdateLocalAnalysisDisplay(result)));
                return;
            }

            UpdateLocalAnalysisDisplay(result);
        }

        private void AiEngine_InsightGenerated(object sender, AIInsight insight)
        {
            // Update UI on main thread
            if (InvokeRequired)
            {
                // Same marshalling as for local results.
                BeginInvoke(new Action(() => UpdateAIDisplay(insight)));
                return;
            }

            UpdateAIDisplay(insight);
        }
        
        private void UpdateDecodedDisplay(string decoded)
        {
            // Update UI on main thread
            if (InvokeRequired)
            {
                // Callable from any thread; it re-queues itself on the UI thread and then takes
                // the direct path.
                BeginInvoke(new Action(() => UpdateDecodedDisplay(decoded)));
                return;
            }

            if (txtDecoded != null)
            {
                txtDecoded.Text = decoded;
            }
        }

        private void UpdateAIDisplay(AIInsight insight)
        {
            // Insights with an empty summary, an "API key" summary or zero confidence are ignored,
            // so whatever the local engine last drew stays visible.
            if (insight == null) return;

            // Filter out placeholder messages (API key not set, etc.)
            if (string.IsNullOrEmpty(insight.Summary) || 
                insight.Summary.Contains("API key") || 
                insight.ConfidenceScore == 0)
            {
                // Don't update UI with placeholder messages
                // Local engine handles display instead
                return;
            }

            // Update Summary
            txtAISummary.Text = $"[CLOUD AI] {insight.Summary}";

            // Update Patterns
            lstAIPatterns.Items.Clear();
            lstAIPatterns.Items.Add("--- Cloud AI Insights ---");
            foreach (var pattern in insight.DetectedPatterns)
            {
                lstAIPatterns.Items.Add(pattern);
            }

            // Update Assessment
            txtAIAssessment.Text = insight.SystemAssessment;

            // Update Health Status with color coding
            lblAIHealthValue.Text = insight.HealthStatus;
            // Matched in lower case, so "Normal" and "normal" both give green; unknown statuses
            // turn gray.
            switch (insight.HealthStatus.ToLower())
            {
                case "normal":
                    lblAIHealthValue.ForeColor = Color.DarkGreen;
                    break;
                case "degraded":
                    lblAIHealthValue.ForeColor = Color.Orange;
                    break;
                case "unstable":
                    lblAIHealthValue.ForeColor = Color.OrangeRed;
                    break;
                case "faulty":
                    lblAIHealthValue.ForeColor = Color.Red;
                    break;
                default:
                    lblAIHealthValue.ForeColor = Color.Gray;
                    break;
            }

            // Update Recommendations
            lstAIRecommendations.Items.Clear();
            lstAIRecommendations.Items.Add("--- Cloud AI Recommendations ---");
            foreach (var rec in insight.Recommendations)
            {
                // Priority sets the prefix, compared case-insensitively. Confidence prints as a
                // whole percentage, so 0.85 becomes 85 percent.
                string prefix = rec.Priority.ToLower() == "high" ? "⚠ " : 
                               rec.Priority.ToLower() == "medium" ? "► " : "• ";
                string item = $"{prefix}{rec.Action} (Confidence: {rec.Confidence:P0})";
                lstAIRecommendations.Items.Add(item);
                
                if (!string.IsNullOrEmpty(rec.Reasoning))
                {
                    lstAIRecommendations.Items.Add($"   → {rec.Reasoning}");
                }
            }
        }

        /// <summary>
        /// Draws the local result: the first insight is the summary, the rest go into the
        /// assessment. The pattern list shows at most 10 detections and the assessment details at
        /// most 5.
        /// </summary>
        private void UpdateLocalAnalysisDisplay(AnalysisResult result)
        {
            if (result == null) return;

            // Update Summary
            StringBuilder summary = new StringBuilder();
            summary.AppendLine("📊 LOCAL ANALYSIS ENGINE");
            summary.AppendLine();
            
            if (result.Insights.Count > 0)
            {
                summary.AppendLine(result.Insights[0]);
            }
            else
            {
                summary.AppendLine("Analysis complete - no anomalies detected.");
            }
            
            summary.AppendLine($"Analyzed {result.MessagesAnalyzed} messages over {result.TimeWindow.TotalSeconds:F1}s");
            txtAISummary.Text = summary.ToString();

            // Update Patterns/Detections
            lstAIPatterns.Items.Clear();
            lstAIPatterns.Items.Add("--- Local Rule-Based Detections ---");
            foreach (var detection in result.Detections.Take(10))
            {
                // Severity is matched case-sensitively; anything other than "Critical" or
                // "Warning" gets the info icon.
                string icon = detection.Severity == "Critical" ? "🔴 " : 
                             detection.Severity == "Warning" ? "⚠ " : "ℹ ";
                lstAIPatterns.Items.Add($"{icon}{detection.Description}");
            }
            if (result.Detections.Count == 0)
            {
                lstAIPatterns.Items.Add("✅ No issues detected");
            }

            // Update Assessment
            StringBuilder assessment = new StringBuilder();
            foreach (var insight in result.Insights.Skip(1))
            {
                assessment.AppendLine(insight);
            }
            if (result.Detections.Count > 0)
            {
                assessment.AppendLine();
                assessment.AppendLine("Detected Issues:");
                foreach (var detection in result.Detections.Take(5))
                {
                    assessment.AppendLine($"• {detection.RuleName}");
                    assessment.AppendLine($"  {detection.Explanation}");
                    assessment.AppendLine($"  Confidence: {detection.Confidence:P0}");
                    assessment.AppendLine();
                }
            }
            txtAIAssessment.Text = assessment.ToString();

            // Update Health Status
            lblAIHealthValue.Text = result.State.ToString();
            // Colors follow the same scale as the insight path; states outside the four listed
            // turn gray.
            switch (result.State)
            {
                case SystemState.Normal:
                    lblAIHealthValue.ForeColor = Color.DarkGreen;
                    break;
                case SystemState.Degraded:
                    lblAIHealthValue.ForeColor = Color.Orange;
                    break;
                case SystemState.Unstable:
                    lblAIHealthValue.ForeColor = Color.OrangeRed;
                    break;
                case SystemState.Faulty:
                    lblAIHealthValue.ForeColor = Color.Red;
                    break;
                default:
                    lblAIHealthValue.ForeColor = Color.Gray;
                    break;
            }

            // Update Recommendations
            lstAIRecommendations.Items.Clear();
            lstAIRecommendations.Items.Add("--- Local Engine Recommendations ---");
            foreach (var rec in result.Recommendations)
            {
                // Unlike the insight path, priority is matched case-sensitively here, so "high"
                // gets the plain bullet.
                string prefix = rec.Priority == "High" ? "⚠ " : 
                               rec.Priority == "Medium" ? "► " : "• ";
                lstAIRecommendations.Items.Add($"{prefix}{rec.Action}");
                lstAIRecommendations.Items.Add($"   → {rec.Reasoning}");
                lstAIRecommendations.Items.Add($"   Rules: {string.Join(", ", rec.TriggeringRules)}");
            }
            // The all-clear line appears only when there are no recommendations and the state is
            // Normal.
            if (result.Recommendations.Count == 0 && result.State == SystemState.Normal)
            {
                lstAIRecommendations.Items.Add("✅ Communication is stable - no action needed");
            }
        }
    }
}
