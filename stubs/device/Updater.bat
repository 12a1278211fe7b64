#!/bin/sh
# Stand-in for the device's /FFSDISK/startup/Programm/Updater.bat: only records that it ran.
echo "Updater.bat ran $(date '+%Y-%m-%d %H:%M:%S') $*" >> /FFSDISK/startup/Programm/Updater.bat.log
