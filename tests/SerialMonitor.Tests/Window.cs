using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SerialMonitor.Tests
{
    /// <summary>
    /// Drives the main window as a user would: its controls and its DataReceived handler are
    /// reached by reflection, and every modal box or file dialog it opens is answered here.
    /// The device end is the other side of the socat pair that stubs/with-standins.sh starts.
    /// </summary>
    internal sealed class Window : IDisposable
    {
        /// <summary>
        /// Environment variables can move the port pair. Port is what the window opens; DevicePath
        /// is the other end.
        /// </summary>
        public static readonly string Port = Environment.GetEnvironmentVariable("SERIAL_PORT") ?? "/dev/ttyUSB7";
        private static readonly string DevicePath = Environment.GetEnvironmentVariable("SERIAL_DEVICE") ?? "/tmp/serialmonitor-device";
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public readonly Form1 Form = new Form1();
        private SerialPort device;

        public Window()
        {
            Form.Show();
            // Runs the queued startup work before any test reads the controls.
            Application.DoEvents();
        }

        public T Get<T>(string field) => (T)typeof(Form1).GetField(field, Private).GetValue(Form);

        public string Text(string control) => Get<Control>(control).Text;

        public string Log => Text("txtLog");

        /// <summary>What the log holds after each tag, such as "[RX]", in order.</summary>
        public List<string> Logged(string tag) => Log.Split('\n').Where(line => line.Contains("] " + tag + " "))
            .Select(line => line.Substring(line.IndexOf("] " + tag + " ") + tag.Length + 3)).ToList();

        public void Click(string button) => Get<Button>(button).PerformClick();

        public void Check(string checkBox, bool value) => Get<CheckBox>(checkBox).Checked = value;

        public void Choose(string comboBox, string item) => Get<ComboBox>(comboBox).SelectedItem = item;

        public List<string> Items(string control) => ((System.Collections.IEnumerable)Get<Control>(control).GetType()
            .GetProperty("Items").GetValue(Get<Control>(control), null)).Cast<object>().Select(i => i.ToString()).ToList();

        /// <summary>Chooses the stand-in device's port and connects; returns what the device received.</summary>
        public string Connect()
        {
            device = new SerialPort(DevicePath, 9600);
            device.Open();
            // Drops bytes left over from earlier tests, so DeviceReads sees only what this
            // connection sends.
            device.DiscardInBuffer();
            Choose("cmbComPort", Port);
            Click("btnConnect");
            Assert.StartsWith("Status: Connected: " + Port, Text("lblStatus"));
            return DeviceReads(1);
        }

        /// <summary>Waits for the device end to hold at least count bytes and reads them all.</summary>
        public string DeviceReads(int count)
        {
            WaitFor(() => device.BytesToRead >= count);
            return device.ReadExisting();
        }

        /// <summary>The device sends these bytes; once they wait in the port, the window's DataReceived handler runs.</summary>
        public void DeviceSends(params byte[] data)
        {
            device.Write(data, 0, data.Length);
            // SerialPort raises DataReceived on a secondary thread. Calling the handler here keeps
            // it on the UI thread and in step with the test.
            WaitFor(() => Get<SerialPort>("serialPort").BytesToRead >= data.Length);
            typeof(Form1).GetMethod("SerialPort_DataReceived", Private).Invoke(Form, new object[] { null, null });
        }

        public void DeviceSends(string text) => DeviceSends(Encoding.ASCII.GetBytes(text));

        /// <summary>
        /// Runs the action, closing each message box it opens (their titles and texts are returned)
        /// and answering each file dialog with fileName.
        /// </summary>
        public List<string> Answering(Action action, string fileName = null)
        {
            var boxes = new List<string>();
            // A Forms timer ticks on the UI thread, which a modal box keeps pumping. That lets it
            // close boxes opened inside action.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Modal).ToList())
                {
                    // Only message boxes carry this private field; every other modal form is
                    // treated as a file dialog.
                    FieldInfo message = open.GetType().GetField("msgbox_text", Private);
                    if (message != null)
                    {
                        boxes.Add(open.Text + ": " + message.GetValue(open));
                        open.Close();
                        continue;
                    }
                    object dialog = open.GetType().GetField("owner", Private).GetValue(open);
                    ((Control)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = fileName;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
                }
            };
            timer.Start();
            // Disposed in finally so a failing action leaves no timer behind to close later boxes.
            try { action(); }
            finally { timer.Dispose(); }
            return boxes;
        }

        /// <summary>Lets the window handle its queued work until the condition holds (ten seconds at most).</summary>
        public static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails after ten seconds instead of hanging the run.
                Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
                // Pumps queued UI work, which the condition may depend on.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            device?.Close();
            Form.Close();
            Form.Dispose();
        }
    }
}
