#!/bin/sh
# Stand-in for the device's /FFSDISK/startup/Programm/Updater.bat (started by RENRIDOR.Restart after
# the program has handed an unpacked update to it): records that it ran, then does what the device's
# batch file does: RENRIDOR.Cleanup (read-only flags below /FFSDISK) and RENRIDOR.Updater (shows the
# update notice, runs /Update/Unzipped/efusA9x/AutoStart.exe, asks ndcucfg.exe for a reboot), both
# from the program folder beside this file. The device's Windows folder (ndcucfg.exe) is put on PATH.
# A reboot request does not end the stand-in device's updater; it is ended after 60 s (its process id
# is written to RENRIDOR.Updater.pid, so a test can end it earlier).
PROG=/FFSDISK/startup/Programm
echo "Updater.bat ran $(date '+%Y-%m-%d %H:%M:%S') $*" >> "$PROG/Updater.bat.log"
[ -f "$PROG/RENRIDOR.Cleanup.exe" ] || exit 0
PATH="$(dirname "$(readlink -f /FFSDISK)")/Windows:$PATH"
export PATH
cd "$PROG"
mono "$PROG/RENRIDOR.Cleanup.exe"
timeout 60 mono "$PROG/RENRIDOR.Updater.exe" &
echo $! > "$PROG/RENRIDOR.Updater.pid"
wait
