#!/bin/bash
# Starts the tester program on the stand-in device, as the device's autostart does:
# `mono RENRIDOR.App.exe` in /FFSDISK/startup/Programm (laid out by stubs/device/setup.sh) with
# MONO_IOMAP=all, so the program's Windows-style paths (\Logs\..., \SD...) resolve; under xvfb-run
# when there is no display. The device's Windows folder (ndcucfg.exe) is put on PATH.
# Usage: stubs/device/start.sh [program arguments]
set -e
PROG=/FFSDISK/startup/Programm
if [ ! -f "$PROG/RENRIDOR.App.exe" ]; then
    echo "$PROG/RENRIDOR.App.exe is missing: build (dotnet build RENRIDOR.sln) and run stubs/device/setup.sh first" >&2
    exit 1
fi
DISK="$(readlink -f /FFSDISK)"
export PATH="$(dirname "$DISK")/Windows:$PATH"
export MONO_IOMAP=all
. "$(dirname "$0")/env.sh"   # the device's registry (MONO_REGISTRY_PATH) and the coredll stand-in
cd "$PROG"
if [ -z "$DISPLAY" ]; then
    exec xvfb-run -a -s "-screen 0 800x480x24" mono RENRIDOR.App.exe "$@"
fi
exec mono RENRIDOR.App.exe "$@"
