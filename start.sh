#!/usr/bin/env bash
# Builds the program and starts it under Xvfb (or on $DISPLAY when one is set) with the example
# project, or with the project file given as the first argument.
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
stubs/build.sh
dotnet build src -v q -nologo >/dev/null
app=src/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then
  exec mono "$app/JalnoNia.exe" "$@"
else
  exec xvfb-run -a -s "-screen 0 800x480x24" mono "$app/JalnoNia.exe" "$@"
fi
