#!/usr/bin/env bash
# Starts the game server stand-in on 127.0.0.1:$PORT and the game against it; the console reads
# standard input (see README). Extra arguments go to the game (--platform, --data, --resources).
set -euo pipefail
cd "$(dirname "$0")/.."
PORT=${PORT:-8808}
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >&2
dotnet build example/Example.csproj -v q -nologo >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$PORT" src/Assets/Resources >&2 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll --server "http://127.0.0.1:$PORT/api/app/" --data "${DATA:-$(mktemp -d)}" "$@"
