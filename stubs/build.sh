#!/usr/bin/env bash
# Builds the native stand-ins into stubs/bin: the pty shim that Mono's serial ports need.
set -eu
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libptyshim.so ptyshim.c -ldl
# The handheld's own devices: Windows CE's coredll, the display backlight and the camera.
gcc -shared -fPIC -O2 -o bin/libcoredll.so coredll.c -ldl
gcc -shared -fPIC -O2 -o bin/libbacklight.so backlight.c -ldl
gcc -shared -fPIC -O2 -o bin/libvideocam.so videocam.c
# The CAN card's driver and the machine's controller.
gcc -shared -fPIC -O2 -o bin/libcalnoria.so calnoria.c
gcc -O2 -o bin/controller controller.c
