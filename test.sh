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
# The tests run in the runner's own application domain (Mono can crash unloading another one).
# A hung run is stopped after 15 minutes (killed 30 s later if need be) and run once more.
for try in 1 2; do
  xvfb-run -a timeout -k 30 900 mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -noappdomain -parallel none "$@" 2>&1 | tee "$log"
  rc=${PIPESTATUS[0]}
  [ "$rc" -ne 124 ] && [ "$rc" -ne 137 ] && break
done
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -1 | tr -dc '0-9 ')
rm -f "$log"
if [ -n "$summary" ]; then
  read -r total errors failed skipped <<< "$summary"
  echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
fi
exit "$rc"
