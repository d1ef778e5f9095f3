#!/usr/bin/env bash
# Builds the stand-in of the game's native library (libWorchaNUtils.so) with the machine's cc.
set -euo pipefail
cd "$(dirname "$0")"
src=$(ls *.c 2>/dev/null || true)
[ -n "$src" ] || exit 0
cc -shared -fPIC -O2 -o libWorchaNUtils.so $src
