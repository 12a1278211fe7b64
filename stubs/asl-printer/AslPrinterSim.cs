// Stand-in for the ASL MT102 Bluetooth label printer behind the tester's virtual port COM7, for
// stubs/asl-printer/start.sh, which runs one for each connection to the printer's TCP port.
// It reads what the program sends on standard input, appends every byte to the capture file
// (the "printed" paper, control codes included), and answers the requests AslPrinter waits for on
// standard output: "GS I n" (read setting n) with the setting's bytes, "ESC X n ..." (write
// setting n; not n = 4, the line settings) and "GS k" barcodes with the error byte 0, and
// "GS FF" with the label position. Replies never hold XON/XOFF (0x11/0x13), which flow control reads.
using System;
using System.Collections.Generic;
using System.IO;

static class AslPrinterSim
{
    static readonly Dictionary<int, byte[]> settings = new Dictionary<int, byte[]>
    {
        { 3, new byte[] { 1, 50 } },                                          // firmware 1.050
        { 6, new byte[] { (byte)'A', (byte)'S', (byte)'L', (byte)'0', (byte)'0', (byte)'4', (byte)'2', 0, 0 } }, // serial number
        { 9, new byte[] { 24, 0, 0 } },                                       // internal flags
        { 11, new byte[] { 0x58, 0x02 } },                                    // sleep period 600 s
        { 23, new byte[] { 0 } },                                             // aux flags
    };

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: mono AslPrinterSim.exe <capture file>");
            return 2;
        }
        Stream input = Console.OpenStandardInput();
        Stream output = Console.OpenStandardOutput();
        List<byte> pending = new List<byte>();
        byte[] buffer = new byte[4096];
        using (FileStream capture = new FileStream(args[0], FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
        {
            int n;
            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                capture.Write(buffer, 0, n);
                capture.Flush();
                for (int i = 0; i < n; i++) pending.Add(buffer[i]);
                byte[] reply;
                while ((reply = NextReply(pending)) != null)
                {
                    if (reply.Length == 0) continue;
                    output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Takes the next complete request from the bytes received; null when none is complete yet,
    /// an empty array for a command that gets no answer.
    /// </summary>
    static byte[] NextReply(List<byte> pending)
    {
        while (pending.Count > 0 && pending[0] != 0x1b && pending[0] != 0x1d) pending.RemoveAt(0);
        if (pending.Count < 2) return null;
        byte command = pending[1];
        if (pending[0] == 0x1b && command == (byte)'X')
        {
            if (pending.Count < 3) return null;
            int setting = pending[2];
            pending.RemoveRange(0, 3);
            return setting == 4 ? new byte[0] : new byte[] { 0 };
        }
        if (pending[0] == 0x1d && command == (byte)'I')
        {
            if (pending.Count < 3) return null;
            int setting = pending[2];
            pending.RemoveRange(0, 3);
            byte[] value;
            return settings.TryGetValue(setting, out value) ? value : new byte[] { 0, 0 };
        }
        if (pending[0] == 0x1d && command == (byte)'k')
        {
            int end = pending.IndexOf(0xff);
            if (end < 0) return null;
            pending.RemoveRange(0, end + 1);
            return new byte[] { 0 };
        }
        if (pending[0] == 0x1d && command == 0x0c)
        {
            pending.RemoveRange(0, 2);
            return new byte[] { 0, 0 };
        }
        pending.RemoveRange(0, 2);
        return new byte[0];
    }
}
