#!/usr/bin/env bash
# Builds the native stand-ins into stubs/bin: the pty shim that Mono's serial ports need.
set -eu
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libptyshim.so ptyshim.c -ldl
