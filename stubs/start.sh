#!/bin/sh
# Starts the explorer with the stand-in's sample setup (see setup.sh); run under xvfb-run where there is no display.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
sh "$root/stubs/setup.sh"
dotnet build -nologo -v q "$root/src/DataExplore.csproj" >/dev/null
exec mono "$root/src/bin/Debug/net48/DataExplore.exe"
