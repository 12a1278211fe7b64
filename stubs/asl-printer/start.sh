#!/bin/bash
# Stand-in for the ASL Bluetooth label printer on the tester's virtual serial port COM7
# (AslPrinter opens "COM7" after registering the Bluetooth port with coredll): a socat
# pseudo-terminal named COM7 in the given folder (Mono opens "COM7" relative to the program's
# current folder) whose other end is AslPrinterSim.exe, which appends every byte the program
# sends to the capture file and answers the printer's requests. Mono's SerialPort needs
# stubs/ptyioctl (LD_PRELOAD, set by stubs/device/env.sh) to open the pseudo-terminal.
# Usage: stubs/asl-printer/start.sh [folder (default /FFSDISK/startup/Programm)] [capture file
#        (default /FFSDISK/stubs/printer.bin)]   (runs until killed)
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
DIR="${1:-/FFSDISK/startup/Programm}"
CAPTURE="${2:-/FFSDISK/stubs/printer.bin}"
mkdir -p "$HERE/bin"
if [ ! -f "$HERE/bin/AslPrinterSim.exe" ] || [ "$HERE/AslPrinterSim.cs" -nt "$HERE/bin/AslPrinterSim.exe" ]; then
    mcs -nologo -out:"$HERE/bin/AslPrinterSim.exe" "$HERE/AslPrinterSim.cs"
fi
touch "$CAPTURE"
exec socat pty,raw,echo=0,link="$DIR/COM7" EXEC:"mono $HERE/bin/AslPrinterSim.exe $CAPTURE"
