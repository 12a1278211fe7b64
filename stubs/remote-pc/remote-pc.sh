#!/bin/bash
# Stand-in for the PC that drives the tester over its remote-control line (RemotePort, COM2): socat
# makes a pseudo-terminal pair, DIR/COM2 (the name the program opens in its working folder) and
# DIR/COM2.dev (the PC's end). Each line read on stdin goes out on the PC's end as a command line
# ending in CR LF; each answer line (CR LF) of the program comes out on stdout without its CR LF.
# Mono's SerialPort opens the pty only with the modem-line stand-in preloaded
# (LD_PRELOAD=stubs/ptyioctl/bin/libptyioctl.so; stubs/device/env.sh sets it).
# Usage: stubs/remote-pc/remote-pc.sh [DIR]   (default: the current folder); ends with its stdin,
# and the links disappear with it.
set -e
DIR="${1:-.}"
socat pty,raw,echo=0,link="$DIR/COM2" pty,raw,echo=0,link="$DIR/COM2.dev" &
PAIR=$!
trap 'kill $PAIR 2>/dev/null' EXIT
for i in $(seq 100); do
    [ -e "$DIR/COM2" ] && [ -e "$DIR/COM2.dev" ] && break
    sleep 0.05
done
echo "ready $DIR/COM2"
socat -t 1 STDIO "$DIR/COM2.dev",raw,echo=0,crlf
