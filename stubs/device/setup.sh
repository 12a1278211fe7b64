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
# --- RENRIDOR.App: the built program installed as on the device -----------------------------------
# /FFSDISK/startup/Programm holds RENRIDOR.App.exe with its libraries (copied from the build output,
# 008_RENRIDOR/bin/Debug, when it has been built), setup.ini beside the exe, the Logs folder and the
# stand-ins of the device programs it starts: Beeper.exe (records each beep) and, in the device's
# Windows folder beside FFSDISK (stubs/device/start.sh puts it on PATH), ndcucfg.exe (records a reboot request).
PROG="$DISK/startup/Programm"
mkdir -p "$PROG/Logs" "$(dirname "$DISK")/Windows"
for BUILD in "$ROOT/008_RENRIDOR/bin/Debug" "$ROOT/008_RENRIDOR/bin/Release"; do
    if [ -f "$BUILD/RENRIDOR.App.exe" ]; then
        cp -r "$BUILD/." "$PROG/"
        break
    fi
done
[ -f "$PROG/setup.ini" ] || install -m 644 "$HERE/setup.ini" "$PROG/setup.ini"
install -m 755 "$HERE/Beeper.exe" "$PROG/Beeper.exe"
install -m 755 "$HERE/ndcucfg.exe" "$(dirname "$DISK")/Windows/ndcucfg.exe"
# --- end RENRIDOR.App ---------------------------------------------------------------------------------
echo "$DISK"

# --- Databases: admin.db and user.db from the SQL scripts shipped with RENRIDOR.Core,
# created with sqlite3 only when missing, so data on an existing disk stays.
SQL="$ROOT/009_RENRIDORCore/src/Data/Sql"
for db in admin user; do
    if [ ! -e "$DISK/DB/$db.db" ]; then
        sqlite3 "$DISK/DB/$db.db" < "$SQL/$db.sql"
    fi
done

# --- Device hardware, outside libraries and registry (stand-ins: stubs/coredll, FS.NetDCU, InTheHand) ---
# State of the stand-ins lives in /FFSDISK/stubs (kept when it exists; tests may edit it):
#   DIO1.txt       lines of the digital-IO device "DIO1:", one hex byte; bit 6 (40) = on mains, 00 = on battery
#   I2C2.txt       registers of the battery fuel gauge on "I2C2:" (an STC3115), "address=value" in hex
#   bluetooth.txt  the Bluetooth devices in range: address;name;class;loopback TCP port;PIN;SDP record
#   registry/      Mono's HKLM registry of the device (source stubs/device/env.sh to point Mono at it)
# libcoredll.so (and its links for Coredll, btdrt, WLANMACDLL1) is built beside the program.
STUBS="$DISK/stubs"
mkdir -p "$STUBS"
bash "$ROOT/stubs/coredll/build.sh" "$DISK/startup/Programm"
[ -f "$STUBS/DIO1.txt" ] || echo 40 > "$STUBS/DIO1.txt"
if [ ! -f "$STUBS/I2C2.txt" ]; then
    cat > "$STUBS/I2C2.txt" <<'REGS'
# Fuel gauge STC3115 on I2C2: after power-on (CTRL PORDET), not yet configured; battery 3.96 V
# (VOLTAGE 08/09 = 0x0708 x 2.2 mV), discharging at 29.4 mA (CURRENT 06/07 = -100 x 0.294 mA).
00=00
01=10
06=9C
07=FF
08=08
09=07
18=14
REGS
fi
if [ ! -f "$STUBS/bluetooth.txt" ]; then
    cat > "$STUBS/bluetooth.txt" <<'BT'
# address ; name ; class of device ; TCP port on 127.0.0.1 for its serial service (0 = none) ; PIN ; SDP record
00126F0A1B2C;ASL MT102-BT;000680;9995;1234;
00126F0A1B2D;BarCode Scanner;000540;0;;35080900013503191124
0019E1A2B3C4;RENRIDOR-PC;000104;9994;;
BT
fi
# an older list gets the serial services of the printer and the PC
sed -i 's/^\(00126F0A1B2C;ASL MT102-BT;000680;\)0;/\19995;/; s/^\(0019E1A2B3C4;RENRIDOR-PC;000104;\)0;/\19994;/' "$STUBS/bluetooth.txt"
if [ ! -f "$STUBS/regseed.exe" ] || [ "$HERE/regseed.cs" -nt "$STUBS/regseed.exe" ]; then
    mcs -nologo -out:"$STUBS/regseed.exe" "$HERE/regseed.cs"
fi
MONO_REGISTRY_PATH="$STUBS/registry" mono "$STUBS/regseed.exe"
# --- end device hardware ------------------------------------------------------------------------------

# --- Measuring board (stubs/gauge-sim) -------------------------------------------------------------
# The program starts the board's bridge as /FFSDISK/startup/Programm/Communicator.exe (comPort); the
# stand-in GaugeSim.exe is installed there under that name, with its config (the simulated device
# under test; kept when it exists, tests may edit it) beside it; its frame log goes to Communicator.log
# there. Start it before the program:
#   mono /FFSDISK/startup/Programm/Communicator.exe &   (listens on 127.0.0.1:9999)
SIM="$ROOT/stubs/gauge-sim"
SIMEXE="$(ls -t "$SIM"/bin/*/GaugeSim.exe 2>/dev/null | head -n 1)"
if [ -z "$SIMEXE" ]; then
    dotnet build -nologo -v q "$SIM/GaugeSim.csproj" >&2
    SIMEXE="$SIM/bin/Debug/GaugeSim.exe"
fi
install -m 755 "$SIMEXE" "$DISK/startup/Programm/Communicator.exe"
[ -f "$DISK/startup/Programm/Communicator.ini" ] ||
    sed 's/^# log = /log = /' "$SIM/Communicator.ini" > "$DISK/startup/Programm/Communicator.ini"

# --- EV adapter MA-EV1 (stubs/maev1-sim, stubs/ftd2xx) ---------------------------------------------
# The program reaches the adapter through FTD2XX.dll: its stand-in libFTD2XX.so is built beside the
# program and forwards to the simulated adapter Maev1Sim.exe, installed in /FFSDISK/stubs with its
# config maev1.ini (the simulated charging station; kept when it exists, tests may edit it), the
# image it was flashed with, MA-EV1.image.txt, and its frame log maev1.log. Start it before the program:
#   mono /FFSDISK/stubs/Maev1Sim.exe &   (listens on 127.0.0.1:9997, and :9996 for a serial bootloader line)
# /FFSDISK/startup/Programm/MA-EV1.txt is the adapter firmware MAEV1Updater flashes (a stand-in
# TI-TXT image from stubs/maev1-sim; kept when it exists).
bash "$ROOT/stubs/ftd2xx/build.sh" "$DISK/startup/Programm"
EVSIM="$ROOT/stubs/maev1-sim"
EVEXE="$(ls -t "$EVSIM"/bin/*/Maev1Sim.exe 2>/dev/null | head -n 1)"
if [ -z "$EVEXE" ]; then
    dotnet build -nologo -v q "$EVSIM/Maev1Sim.csproj" >&2
    EVEXE="$EVSIM/bin/Debug/Maev1Sim.exe"
fi
install -m 755 "$EVEXE" "$STUBS/Maev1Sim.exe"
[ -f "$STUBS/maev1.ini" ] || sed 's/^# log = /log = /' "$EVSIM/maev1.ini" > "$STUBS/maev1.ini"
[ -f "$DISK/startup/Programm/MA-EV1.txt" ] || install -m 644 "$EVSIM/MA-EV1.txt" "$DISK/startup/Programm/MA-EV1.txt"
# --- end EV adapter MA-EV1 --------------------------------------------------------------------------

# --- Cloud API and update server (stubs/cloud-sim) -------------------------------------------------
# CloudSim.exe in /FFSDISK/stubs/cloud-sim, its data (state.json, blobs/, updates/ with test update
# packages, requests.log) in /FFSDISK/stubs/cloud, and the scratch HOME /FFSDISK/stubs/home that holds
# the test certificate for https://localhost:18443 (programs fetching from it need
# HOME=/FFSDISK/stubs/home or XDG_CONFIG_HOME=/FFSDISK/stubs/home/.config). setup.ini points the
# program at it (cloudURL, updateURL); an older setup.ini gets the two keys added. Start it with
#   bash stubs/cloud-sim/start.sh &   (cloud http://127.0.0.1:18080/, updates https://localhost:18443/updates/)
bash "$ROOT/stubs/cloud-sim/setup.sh" "$DISK"
grep -qi '^cloudURL *=' "$PROG/setup.ini" || printf '\ncloudURL = http://127.0.0.1:18080/\n' >> "$PROG/setup.ini"
grep -qi '^updateURL *=' "$PROG/setup.ini" || printf 'updateURL = https://localhost:18443/updates/\n' >> "$PROG/setup.ini"
# --- end cloud API and update server ----------------------------------------------------------------

# --- Software update -------------------------------------------------------------------------------
# The helper programs of the install chain in the program folder, as on the device: RENRIDOR.Restart
# (the program starts it after unpacking an update), RENRIDOR.Cleanup and RENRIDOR.Updater (both run
# by Updater.bat). The device's root folders /Update (downloaded update, unpacked to /Update/Unzipped)
# and "/Hard Disk" (the USB stick) are linked, like /FFSDISK, to folders beside the disk; the stick
# folder is not made, so no stick is plugged in until it exists (a test package goes on it with
# stubs/cloud-sim/make-update.sh "<folder>/Hard Disk" RENRIDOR_2.1.0 2.1.0 1.2).
for PRJ in 003_RENRIDORRestart/RENRIDOR.Restart 005_RENRIDORCleanup/RENRIDOR.Cleanup 010_RENRIDORUpdater/RENRIDOR.Updater; do
    EXE="$(ls -t "$ROOT/$(dirname "$PRJ")"/bin/*/"$(basename "$PRJ")".exe 2>/dev/null | head -n 1)"
    if [ -z "$EXE" ]; then
        dotnet build -nologo -v q "$ROOT/$PRJ.csproj" >&2
        EXE="$ROOT/$(dirname "$PRJ")/bin/Debug/$(basename "$PRJ").exe"
    fi
    install -m 755 "$EXE" "$PROG/"
done
DEVROOT="$(dirname "$DISK")"
mkdir -p "$DEVROOT/Update"
for LINK in Update "Hard Disk"; do
    if [ -L "/$LINK" ] || [ ! -e "/$LINK" ]; then
        ln -sfn "$DEVROOT/$LINK" "/$LINK"
    fi
done
# --- end software update ----------------------------------------------------------------------------

# --- Storage media and the Bluetooth printer (stubs/coredll, stubs/asl-printer) --------------------
# The SD card of the stand-in device is the folder SDCard beside FFSDISK; it counts as inserted while
# /SDCard points at it (ln -sfn "<folder>/SDCard" /SDCard) and as removed when that link is gone (the
# USB stick likewise as /Hard Disk). The coredll stand-in reports both as device notifications. The
# Bluetooth printer's serial service (127.0.0.1:9995) is started with stubs/asl-printer/start.sh
# (capture: stubs/printer.bin), the PC's (127.0.0.1:9994) with stubs/remote-pc/bluetooth-pc.sh.
mkdir -p "$(dirname "$DISK")/SDCard"
# --- end storage media -------------------------------------------------------------------------------

# --- Battery server --------------------------------------------------------------------------------
# The program starts the battery server as /FFSDISK/startup/Programm/ST755BatteryApp.exe (the name its
# start kills old copies by, Program.cs) and asks it on 127.0.0.1:9998; the built RENRIDOR.BatteryApp.exe
# is installed there under that name, with its libraries when the program's are not there yet. It reads
# the fuel gauge in /FFSDISK/stubs/I2C2.txt and the mains line in /FFSDISK/stubs/DIO1.txt.
BATDIR="$(ls -td "$ROOT"/004_RENRIDOR/src/RENRIDOR_Cloud_Test/bin/*/ 2>/dev/null | head -n 1)"
if [ ! -f "$BATDIR/RENRIDOR.BatteryApp.exe" ]; then
    dotnet build -nologo -v q "$ROOT/004_RENRIDOR/src/RENRIDOR_Cloud_Test/RENRIDOR.BatteryApp.csproj" >&2
    BATDIR="$ROOT/004_RENRIDOR/src/RENRIDOR_Cloud_Test/bin/Debug/"
fi
cp -rn "$BATDIR/." "$PROG/"
install -m 755 "$BATDIR/RENRIDOR.BatteryApp.exe" "$PROG/ST755BatteryApp.exe"
# --- end battery server ------------------------------------------------------------------------------
