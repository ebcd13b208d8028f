#!/usr/bin/env bash
# Installs what a new machine lacks, builds the solution, and runs the tests under mono.
# Prints "N passed, N failed" alone on a line and exits non-zero when a test fails.
set -u
cd "$(dirname "$0")"
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v Xvfb >/dev/null || need="$need xvfb"
command -v xdg-open >/dev/null || need="$need xdg-utils"
command -v gcc >/dev/null || need="$need gcc"
dpkg -s libsqlite3-0 >/dev/null 2>&1 || need="$need libsqlite3-0"
if [ -n "$need" ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $need || exit 1
fi
dotnet build MelbeNex.slnx -nologo -v q || exit 1
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :97 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  xvfb=$!
  trap 'kill $xvfb 2>/dev/null' EXIT
  export DISPLAY=:97
  sleep 1
fi
export MONO_IOMAP=all
# lets Process.Start(url) hand the URL to xdg-open under mono (stubs/UrlOpen)
mkdir -p build
gcc -shared -fPIC -o build/liburlopen.so stubs/UrlOpen/urlopen.c -ldl || exit 1
# the tests get a fresh application data folder of their own
export XDG_CONFIG_HOME=$(mktemp -d)
# the runner sits beside the tests, so that the add-in finds Config.xml in the application folder
cp "$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')"/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Debug/
rm -f build/results.xml
LD_PRELOAD="$PWD/build/liburlopen.so" timeout -k 10 1200 mono tests/bin/Debug/xunit.console.exe tests/bin/Debug/Tests.dll -noappdomain -parallel none -xml build/results.xml "$@"
rc=$?
passed=$(grep -o 'passed="[0-9]*"' build/results.xml 2>/dev/null | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' build/results.xml 2>/dev/null | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$rc" -eq 0 ] && [ "${failed:-1}" -eq 0 ] && [ "${passed:-0}" -gt 0 ]
