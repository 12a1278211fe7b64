#!/bin/bash
# Stand-in for the ASL Bluetooth label printer that the tester reaches on its virtual serial port
# COM7: the printer's serial service is 127.0.0.1:PORT (its line in /FFSDISK/stubs/bluetooth.txt).
# When AslPrinter registers COM7 for the printer, the coredll stand-in links a pseudo-terminal named
# COM7 in the program's folder to that port; each connection gets an AslPrinterSim.exe, which
# appends every byte the program sends to the capture file and answers the printer's requests.
# Mono's SerialPort needs stubs/ptyioctl (LD_PRELOAD, set by stubs/device/env.sh) to open COM7.
# Usage: stubs/asl-printer/start.sh [capture file (default /FFSDISK/stubs/printer.bin)]
#        [port (default 9995)]   (runs until killed)
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
CAPTURE="${1:-/FFSDISK/stubs/printer.bin}"
PORT="${2:-9995}"
mkdir -p "$HERE/bin"
if [ ! -f "$HERE/bin/AslPrinterSim.exe" ] || [ "$HERE/AslPrinterSim.cs" -nt "$HERE/bin/AslPrinterSim.exe" ]; then
    mcs -nologo -out:"$HERE/bin/AslPrinterSim.exe" "$HERE/AslPrinterSim.cs"
fi
touch "$CAPTURE"
exec socat tcp-listen:"$PORT",bind=127.0.0.1,reuseaddr,fork EXEC:"mono $HERE/bin/AslPrinterSim.exe $CAPTURE"
