#!/bin/sh
# Builds the stand-in for the scanner SDK natives ScanPack.dll / LaserLib.dll / LaserLIB.dll
# (see scanpack.c) into bin/libscanpack.so. ScanPackHelper.dll.config maps those names to it
# for Mono; copy both next to ScanPackHelper.dll.
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libscanpack.so scanpack.c
