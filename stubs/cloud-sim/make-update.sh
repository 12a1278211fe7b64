#!/bin/bash
# Makes a test update package for the install chain (stand-in for a real software update):
# <folder>/<name>.zip holding efusA9x/AutoStart.exe (stubs/cloud-sim/AutoStart.cs: only records that
# it ran) and efusA9x/Version.txt, and beside it the description file <name>.txt that WebUpdate and
# USBUpdate fetch with the zip: key=value lines, no trailing newline (as the update descriptions the
# program parses): GUIVersion, BoardVersion and MD5 (the zip's MD5, lower-case hex).
# Usage: stubs/cloud-sim/make-update.sh <folder> <name> <GUIVersion> <BoardVersion> [--no-txt]
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
DEST="$1"; NAME="$2"; GUI="$3"; BOARD="$4"
[ -n "$BOARD" ] || { echo "usage: $0 <folder> <name> <GUIVersion> <BoardVersion> [--no-txt]" >&2; exit 2; }
mkdir -p "$DEST"
WORK="$(mktemp -d)"
trap 'rm -rf "$WORK"' EXIT
mkdir -p "$WORK/efusA9x"
mcs -nologo -out:"$WORK/efusA9x/AutoStart.exe" "$HERE/AutoStart.cs"
printf '%s' "$NAME GUIVersion=$GUI BoardVersion=$BOARD" > "$WORK/efusA9x/Version.txt"
(cd "$WORK" && python3 -c 'import sys, zipfile
with zipfile.ZipFile(sys.argv[1], "w", zipfile.ZIP_DEFLATED) as z:
    for f in sys.argv[2:]: z.write(f)' package.zip efusA9x/AutoStart.exe efusA9x/Version.txt)
mv "$WORK/package.zip" "$DEST/$NAME.zip"
if [ "$5" != "--no-txt" ]; then
    printf 'GUIVersion=%s\nBoardVersion=%s\nMD5=%s' "$GUI" "$BOARD" "$(md5sum "$DEST/$NAME.zip" | cut -d' ' -f1)" > "$DEST/$NAME.txt"
fi
