#!/usr/bin/env bash
# Starts the stand-in server and the app pointed at it (-server); the app keeps its files in the
# data folder. Usage: bash host/start.sh <data-dir> [-mode_settings|-mode_ex|-mode_timing|...]
# The console reads commands on standard input (typed or piped); builds go to <data-dir>/.build.
set -euo pipefail
cd "$(dirname "$0")/.."
data=$(realpath -m "${1:?usage: bash host/start.sh <data-dir> [-mode_...]}"); shift
mkdir -p "$data"
for p in host/Host.csproj stubs/Server/Server.csproj; do
  dotnet build "$p" --artifacts-path "$data/.build" -v q -nologo >&2
done
[ -f stubs/breaklauncher.exe ] && cp -p stubs/breaklauncher.exe "$data/"
log="$data/server.log"
: > "$log"
dotnet "$data/.build/bin/Server/debug/Server.dll" --port 0 --data stubs/Server/data --store "$data/server" </dev/null >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
until url=$(grep -o 'http://127\.0\.0\.1:[0-9]*' "$log"); do
  kill -0 $server 2>/dev/null || { cat "$log" >&2; exit 1; }
  sleep 0.2
done
dotnet "$data/.build/bin/Host/debug/Host.dll" --data "$data" -server "$url" "$@"
