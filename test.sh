#!/usr/bin/env bash
# Builds the native stand-ins and the program, and runs the tests under Mono inside Xvfb.
set -eu
cd "$(dirname "$0")"
stubs/build.sh
export MONO_IOMAP=all
export LD_PRELOAD="$PWD/stubs/bin/libptyshim.so"
exec xvfb-run -a dotnet test tests "$@"
