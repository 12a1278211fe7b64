using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace Telveren
{
    /// <summary>
    /// Mono's SerialPort never raises DataReceived. Under Mono, Start watches a port the program
    /// opened on a reader thread and raises DataReceived through the port's own handlers when new
    /// bytes arrived, as SerialPort does on the device. The thread ends when the port is closed;
    /// a port that is watched already is not watched twice. On the device Start does nothing.
    /// </summary>
    public static class SerialReceiver
    {
        static readonly bool mono = Type.GetType("Mono.Runtime") != null;
        static readonly List<SerialPort> watched = new List<SerialPort>();

        public static void Start(SerialPort port)
        {
            if (!mono)
                return;
            lock (watched)
            {
                if (watched.Contains(port))
                    return;
                watched.Add(port);
            }
            Thread thread = new Thread(() => Watch(port));
            thread.Name = "SerialReceiver " + port.PortName;
            thread.IsBackground = true;
            thread.Start();
        }

        static void Watch(SerialPort port)
        {
            // Mono's SerialPort raises DataReceived through its internal OnDataReceived.
            MethodInfo raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic,
                null, new Type[] { typeof(SerialDataReceivedEventArgs) }, null);
            object[] args = { Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { SerialData.Chars }, null) };
            int seen = 0;
            while (true)
            {
                lock (watched)
                {
                    if (!port.IsOpen)
                    {
                        watched.Remove(port);
                        return;
                    }
                }
                int count = 0;
                try
                {
                    count = port.BytesToRead;
                    // Raised for bytes that came since the last look; bytes a handler leaves unread
                    // raise it again only when more arrive.
                    if (count > seen)
                    {
                        raise.Invoke(port, args);
                        if (port.BytesToRead != count)
                            count = 0;
                    }
                }
                catch (Exception ex)
                {
                    if (port.IsOpen)
                        Globals.Logger.LogException(ex.InnerException ?? ex);
                }
                seen = count;
                Thread.Sleep(20);
            }
        }
    }
}
