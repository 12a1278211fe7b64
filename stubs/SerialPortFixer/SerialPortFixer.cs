// Stand-in for SerialPortFixer, the helper the Bluetooth printer/PC connection (007 AslPrinter,
// SerialPcCon) and the MA-EV1 link (009 MAEV1communication) run on a serial port before opening
// it; on Windows it clears the port's abort-on-error state. A Linux serial line has no such state,
// so what is left is its other effect: it fails, like the original, when the port cannot be
// found. Mono's SerialPort opens the port name as a path (e.g. "COM7" in the working directory).
using System.IO;

public static class SerialPortFixer
{
    public static void Execute(string portName)
    {
        if (string.IsNullOrEmpty(portName))
            throw new IOException("No serial port name given");
        string path = portName.TrimEnd(':');
        if (!File.Exists(path) && !File.Exists(portName))
            throw new IOException("The serial port " + portName + " does not exist");
    }
}
