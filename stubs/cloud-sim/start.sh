#!/bin/bash
# Starts the cloud and update-server stand-in laid out by setup.sh (stubs/device/setup.sh calls it):
# cloud API on http://127.0.0.1:18080/, update folder on https://localhost:18443/updates/, data in
# <disk>/stubs/cloud, with the scratch HOME that holds the test certificate. Runs in the foreground
# (exec: the process id is the server's); stop it by that id.
# Usage: stubs/cloud-sim/start.sh [disk] [--http PORT] [--https PORT]   (disk default /FFSDISK)
DISK=/FFSDISK
if [ -n "$1" ] && [ "${1#--}" = "$1" ]; then DISK="$1"; shift; fi
export HOME="$DISK/stubs/home" XDG_CONFIG_HOME="$DISK/stubs/home/.config"
exec mono "$DISK/stubs/cloud-sim/CloudSim.exe" --data "$DISK/stubs/cloud" "$@"
