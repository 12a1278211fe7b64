#!/bin/bash
# Stand-in for the serial line between the tester and a TI MCU in its bootloader (BBL, 001): socat
# makes a pseudo-terminal at LINK (the name the program opens, e.g. ./COM1) and connects its other end
# to the simulated bootloader of stubs/maev1-sim (Maev1Sim.exe, serial port 127.0.0.1:PORT).
# Mono's SerialPort opens the pty only with the modem-line stand-in preloaded
# (LD_PRELOAD=stubs/ptyioctl/bin/libptyioctl.so; stubs/device/env.sh sets it).
# Usage: stubs/maev1-sim/serial.sh LINK [PORT]   (PORT: the simulator's bsl_port, default 9996)
# Runs in the foreground until killed; the link disappears with it.
set -e
LINK="${1:?usage: serial.sh LINK [PORT]}"
PORT="${2:-9996}"
exec socat pty,raw,echo=0,link="$LINK" tcp:127.0.0.1:"$PORT"
