#!/bin/bash
# Builds the stand-in for the Windows CE libraries coredll.dll, btdrt.dll and WLANMACDLL1.dll
# (coredll.c) with gcc into libcoredll.so, plus the links libCoredll.so, libbtdrt.so and
# libWLANMACDLL1.so, so that Mono finds every DllImport spelling of the code.
# Usage: stubs/coredll/build.sh [output folder]   (default: stubs/coredll/bin)
# Mono looks for the library beside the program (the device setup builds it into
# /FFSDISK/startup/Programm) and on LD_LIBRARY_PATH (stubs/device/env.sh adds stubs/coredll/bin).
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
OUT="${1:-$HERE/bin}"
mkdir -p "$OUT"
if [ ! -f "$OUT/libcoredll.so" ] || [ "$HERE/coredll.c" -nt "$OUT/libcoredll.so" ]; then
    gcc -shared -fPIC -O2 -Wall -o "$OUT/libcoredll.so" "$HERE/coredll.c" -lpthread
fi
for name in libCoredll.so libbtdrt.so libWLANMACDLL1.so; do
    ln -sfn libcoredll.so "$OUT/$name"
done
