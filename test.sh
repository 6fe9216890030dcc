#!/usr/bin/env bash
# Builds every part and runs every test under Mono, inside a virtual X display.
# Extra arguments go to the xunit runner (e.g. -class ToolkitTests).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build all.sln -v q -nologo
export MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$PWD/tests/bin/eventlog" XDG_DESKTOP_DIR="$PWD/tests/bin/desktop"
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
log=$(mktemp)
set +e
# A run whose virtual display dies hangs; it is stopped after 15 minutes and run once more.
for try in 1 2; do
  timeout 900 xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none "$@" 2>&1 | tee "$log"
  rc=${PIPESTATUS[0]}
  [ "$rc" -ne 124 ] && break
done
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -1 | tr -dc '0-9 ')
rm -f "$log"
if [ -n "$summary" ]; then
  read -r total errors failed skipped <<< "$summary"
  echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
fi
exit "$rc"
