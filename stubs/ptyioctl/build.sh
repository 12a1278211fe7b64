#!/bin/bash
# Builds the modem-line stand-in for pseudo-terminals (ptyioctl.c) with gcc into libptyioctl.so,
# preloaded (LD_PRELOAD) so that Mono's SerialPort can open a socat pty (stubs/device/env.sh does it).
# Usage: stubs/ptyioctl/build.sh [output folder]   (default: stubs/ptyioctl/bin)
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
OUT="${1:-$HERE/bin}"
mkdir -p "$OUT"
if [ ! -f "$OUT/libptyioctl.so" ] || [ "$HERE/ptyioctl.c" -nt "$OUT/libptyioctl.so" ]; then
    gcc -shared -fPIC -O2 -Wall -o "$OUT/libptyioctl.so" "$HERE/ptyioctl.c" -ldl
fi
