#!/bin/bash
# Runs the tests, one test host process per test class: under Mono a test host that loads and
# unloads the program's application domains (screens, threads, native stand-ins) again and again
# can end with a native crash of the runtime, which takes every test after it down.
# Usage (on the stand-in device, with a display): bash tests/run.sh
cd "$(dirname "$0")/.."
dotnet build RENRIDOR.sln || exit 1
failed=""
for class in $(grep -ho "^    public class [A-Za-z0-9]*Tests\b" tests/RENRIDOR.Tests/*.cs | awk '{print $3}' | sort -u); do
    dotnet test RENRIDOR.sln --no-build --filter "FullyQualifiedName~RENRIDOR.Tests.$class." || failed="$failed $class"
done
[ -z "$failed" ] || { echo "failed:$failed"; exit 1; }
