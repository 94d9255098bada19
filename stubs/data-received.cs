// Stand-in for the part of the .NET Framework host that Mono on Linux lacks: the thread that raises
// SerialPort.DataReceived when bytes arrive. It runs the program given through its own entry point
// (Program.Main) and, from a worker thread, raises DataReceived on each open SerialPort held by one of
// the program's open forms while that port has bytes waiting, through Mono's internal
// SerialPort.OnDataReceived, as .NET Framework raises it from a thread of its own.
// Build: mcs -r:System.Windows.Forms -out:data-received.exe data-received.cs
// Usage: mono data-received.exe PROGRAM.exe [ARGS...]
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

internal static class DataReceived
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static readonly MethodInfo Raise = typeof(SerialPort).GetMethod("OnDataReceived", Members, null,
        new[] { typeof(SerialDataReceivedEventArgs) }, null);
    private static readonly object[] Chars = { Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
        Members, null, new object[] { SerialData.Chars }, null) };

    [STAThread]
    private static void Main(string[] args)
    {
        MethodInfo main = Assembly.LoadFrom(args[0]).EntryPoint;
        new Thread(Watch) { IsBackground = true }.Start();
        main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args.Skip(1).ToArray() });
    }

    private static void Watch()
    {
        while (true)
        {
            Thread.Sleep(20);
            try
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    foreach (FieldInfo field in form.GetType().GetFields(Members).Where(f => f.FieldType == typeof(SerialPort)))
                    {
                        var port = (SerialPort)field.GetValue(form);
                        if (port != null && port.IsOpen && port.BytesToRead > 0)
                            Raise.Invoke(port, Chars);
                    }
            }
            catch (InvalidOperationException)
            {
                // A form or port closed while it was looked at: look again on the next round.
            }
        }
    }
}
