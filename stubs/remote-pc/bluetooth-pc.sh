#!/bin/bash
# Stand-in for the PC on the tester's Bluetooth serial link (SerialPcCon, COM7): the PC's serial
# service is 127.0.0.1:PORT (the line of RENRIDOR-PC in /FFSDISK/stubs/bluetooth.txt). When the
# program connects to the PC (Einstellungen -> Bluetooth -> RENRIDOR-PC), the coredll stand-in links
# COM7 in the program's folder to that port. What the program sends comes out on stdout as it is;
# what is read on stdin goes to the program as it is (e.g. printf '\x13' for XOFF, '\x11' for XON).
# Usage: stubs/remote-pc/bluetooth-pc.sh [PORT (default 9994)]   (one connection; ends with it or
# with its stdin)
exec socat -t 1 STDIO tcp-listen:"${1:-9994}",bind=127.0.0.1,reuseaddr
