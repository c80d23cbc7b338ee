#!/usr/bin/env bash
# Builds the program and starts it under Xvfb (or on $DISPLAY when one is set) with the example
# project, or with the project file given as the first argument.
# With it starts the stand-in controller (stubs/controller.c) behind a socat pty pair, with Ini.xml's
# ComPort pointing at the pty (or at $COMPORT, e.g. COMPORT=CAN1 for the CAN path), in the
# foreground: type "ID PORT VALUE" to set an input; Ctrl-D stops it, Enter starts it again.
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
stubs/build.sh
dotnet build src -v q -nologo >/dev/null
app=src/bin/Debug/net48
pty=$PWD/stubs/bin/COM8
export CALNORIA_BUS=localhost:${CAN_PORT:-5500}
ini="<ComPort>${COMPORT:-$pty}</ComPort>"
if [ -f $app/Ini.xml ]; then sed -i "s|<ComPort[^>]*>[^<]*</ComPort>|$ini|" $app/Ini.xml
else echo "<Settings>$ini</Settings>" > $app/Ini.xml; fi
socat pty,raw,echo=0,link=$pty pty,raw,echo=0,link=$pty.peer & socat_pid=$!
pids=$socat_pid
# The inverter stand-in behind a socat pty pair, linked as ./COM<n> where the program opens the
# project's VictronComPort.
vic=$(tr -d ' \t\r\n' < "${1:-example/Project.cxs}" | sed -n 's:.*<VictronComPort>.*<ComPort>\([0-9]*\)</ComPort>.*:\1:p')
if [ -n "$vic" ]; then
  socat pty,raw,echo=0,link=COM$vic pty,raw,echo=0,link=COM${vic}peer & pids="$pids $!"
  sleep 1
  python3 stubs/inverter.py COM${vic}peer & pids="$pids $!"
fi
sleep 1
export LD_PRELOAD=$PWD/stubs/bin/libptyshim.so
if [ -n "${DISPLAY:-}" ]; then
  mono "$app/JalnoNia.exe" "$@" &
else
  xvfb-run -a -s "-screen 0 800x480x24" mono "$app/JalnoNia.exe" "$@" &
fi
app_pid=$!
unset LD_PRELOAD
# Under xvfb-run the program and its Xvfb are that script's children, which killing it leaves running.
trap 'kill $(pgrep -P $app_pid) $app_pid $pids 2>/dev/null' EXIT
while kill -0 $app_pid 2>/dev/null; do
  echo "Stand-in controller: type ID PORT VALUE or charger 0|1; Ctrl-D stops it."
  stubs/bin/controller $pty.peer ${CAN_PORT:-5500} || true
  echo "Controller stopped. Enter starts it again."
  read -r || break
done
