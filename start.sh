#!/usr/bin/env bash
# Builds the program and starts it under Xvfb (or on $DISPLAY when one is set) with the example
# project, or with the project file given as the first argument.
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
stubs/build.sh
dotnet build src -v q -nologo >/dev/null
app=src/bin/Debug/net48
# The inverter stand-in behind a socat pty pair, linked as ./COM<n> where the program opens the
# project's VictronComPort; Mono needs the pty shim to open it.
export LD_PRELOAD="$PWD/stubs/bin/libptyshim.so"
vic=$(tr -d ' \t\r\n' < "${1:-example/Project.cxs}" | sed -n 's:.*<VictronComPort>.*<ComPort>\([0-9]*\)</ComPort>.*:\1:p')
if [ -n "$vic" ]; then
  socat pty,raw,echo=0,link=COM$vic pty,raw,echo=0,link=COM${vic}peer & pids=$!
  sleep 1
  python3 stubs/inverter.py COM${vic}peer & pids="$pids $!"
  trap 'kill $pids' EXIT
fi
if [ -n "${DISPLAY:-}" ]; then
  mono "$app/JalnoNia.exe" "$@"
else
  xvfb-run -a -s "-screen 0 800x480x24" mono "$app/JalnoNia.exe" "$@"
fi
