#!/bin/bash
# Stand-in for the tester's flash disk (/FFSDISK on the Windows CE device).
# Lays out the device's folders and files in a folder (default: .device/FFSDISK in the checkout,
# ignored by git) and points /FFSDISK at it with a symbolic link.
# Usage: stubs/device/setup.sh [folder]
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
DISK="${1:-$ROOT/.device/FFSDISK}"
mkdir -p "$DISK/startup/Programm" "$DISK/DB"
DISK="$(cd "$DISK" && pwd)"
if [ -L /FFSDISK ] || [ ! -e /FFSDISK ]; then
    ln -sfn "$DISK" /FFSDISK
fi
install -m 755 "$HERE/Updater.bat" "$DISK/startup/Programm/Updater.bat"
echo "$DISK"
