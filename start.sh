#!/usr/bin/env bash
# Starts the cloud server stand-in and the add-in inside the Outlook stand-in, under mono.
# Run `bash test.sh` once first on a new machine: it installs what is missing.
set -u
cd "$(dirname "$0")"
dotnet build MelbeNex.slnx -nologo -v q || exit 1
export MONO_IOMAP=all
# lets Process.Start(url) hand the URL to xdg-open under mono (stubs/UrlOpen)
mkdir -p build
gcc -shared -fPIC -o build/liburlopen.so stubs/UrlOpen/urlopen.c -ldl || exit 1
urlopen="$PWD/build/liburlopen.so"
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :98 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  export DISPLAY=:98
  sleep 1
fi
mkdir -p build/clouddata
mono stubs/CloudServer/bin/Debug/CloudServer.exe 8093 "$PWD/build/clouddata" >> build/cloudserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
# the add-in reads Config.xml and Evritra_CloudAttachmentPlugin/VersionUrl.xml from here
cd stubs/OutlookHost/bin/Debug && LD_PRELOAD="$urlopen" mono OutlookHost.exe
