#!/usr/bin/env bash
# Builds every part and runs every test under Mono, inside a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build all.sln -c Release -v q -nologo
export MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$PWD/tests/bin/eventlog"
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
xvfb-run -a mono "$runner" tests/bin/Release/net48/Tests.dll -noshadow "$@"
