#!/usr/bin/env bash
# Builds everything and starts the host stand-in with the plug-in loaded; type commands at its
# "Command:" prompt (Exit ends it). Windows need an X display: under none, it runs in xvfb-run.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build all.sln -v q -nologo >&2
export MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$PWD/stubs/Host/bin/eventlog"
host=stubs/Host/bin/Debug/net48/Host.exe
if [ -n "${DISPLAY:-}" ]; then exec mono "$host" "$@"; else exec xvfb-run -a mono "$host" "$@"; fi
