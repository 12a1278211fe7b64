#!/bin/bash
# Builds the stand-in for FTDI's D2XX library FTD2XX.dll (ftd2xx.c) with gcc into libFTD2XX.so,
# the name Mono looks for when the code imports "FTD2XX.dll" (the EV adapter MA-EV1). It forwards
# the bytes to the simulated adapter stubs/maev1-sim on 127.0.0.1:${RENRIDOR_MAEV1_PORT:-9997}.
# Usage: stubs/ftd2xx/build.sh [output folder]   (default: stubs/ftd2xx/bin)
# Mono looks for the library beside the program (the device setup builds it into
# /FFSDISK/startup/Programm) and on LD_LIBRARY_PATH (stubs/device/env.sh adds stubs/ftd2xx/bin).
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
OUT="${1:-$HERE/bin}"
mkdir -p "$OUT"
if [ ! -f "$OUT/libFTD2XX.so" ] || [ "$HERE/ftd2xx.c" -nt "$OUT/libFTD2XX.so" ]; then
    gcc -shared -fPIC -O2 -Wall -o "$OUT/libFTD2XX.so" "$HERE/ftd2xx.c"
fi
