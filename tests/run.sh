#!/bin/bash
# Runs the tests, one test host process per test class: under Mono a test host that loads and
# unloads the program's application domains (screens, threads, native stand-ins) again and again
# can end in a native crash of the runtime, or hang, which takes every test after it down. A class
# whose test host crashed ("Test Run Aborted") or hung (no end within 10 minutes) is run once more;
# a failed test is not.
# Usage (on the stand-in device, with a display): bash tests/run.sh
cd "$(dirname "$0")/.."
dotnet build RENRIDOR.sln || exit 1
out=$(mktemp)
failed=""
for class in $(grep -ho "^    public class [A-Za-z0-9]*Tests\b" tests/RENRIDOR.Tests/*.cs | awk '{print $3}' | sort -u); do
    for try in 1 2; do
        timeout -k 30 600 dotnet test RENRIDOR.sln --no-build --filter "FullyQualifiedName~RENRIDOR.Tests.$class." 2>&1 | tee "$out"
        status=${PIPESTATUS[0]}
        if [ $status -ne 0 ] && [ $try -eq 1 ] && { [ $status -eq 124 ] || grep -q "Test Run Aborted" "$out"; }; then
            echo "$class: test host crashed or hung, run again"
            continue
        fi
        [ $status -eq 0 ] || failed="$failed $class"
        break
    done
done
rm -f "$out"
[ -z "$failed" ] || { echo "failed:$failed"; exit 1; }
