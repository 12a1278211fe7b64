# Environment for running the program and the tests on the stand-in device; source it:
#   . stubs/device/env.sh
# MONO_REGISTRY_PATH: Mono keeps HKLM in /FFSDISK/stubs/registry (seeded by setup.sh) instead of
#   /etc/mono/registry. LD_LIBRARY_PATH: Mono finds the coredll stand-in (stubs/coredll/bin) for
#   programs and tests that do not run from /FFSDISK/startup/Programm, where setup.sh puts it.
_RENRIDOR_ROOT="$(cd "$(dirname "${BASH_SOURCE[0]:-$0}")/../.." && pwd)"
bash "$_RENRIDOR_ROOT/stubs/coredll/build.sh"
export MONO_REGISTRY_PATH=/FFSDISK/stubs/registry
export LD_LIBRARY_PATH="$_RENRIDOR_ROOT/stubs/coredll/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# MA-EV1: the D2XX stand-in libFTD2XX.so on LD_LIBRARY_PATH, and libptyioctl.so preloaded so
#   that Mono's SerialPort opens socat pseudo-terminals (BBL's serial line, stubs/maev1-sim/serial.sh).
bash "$_RENRIDOR_ROOT/stubs/ftd2xx/build.sh" && export LD_LIBRARY_PATH="$_RENRIDOR_ROOT/stubs/ftd2xx/bin:$LD_LIBRARY_PATH"
bash "$_RENRIDOR_ROOT/stubs/ptyioctl/build.sh" && export LD_PRELOAD="$_RENRIDOR_ROOT/stubs/ptyioctl/bin/libptyioctl.so${LD_PRELOAD:+:$LD_PRELOAD}"

export XDG_CONFIG_HOME=/FFSDISK/stubs/home/.config
unset _RENRIDOR_ROOT
