#!/usr/bin/env bash
# Starts the program: builds, starts the game server stand-in on 127.0.0.1, then the Player (the
# stand-in for the Unity player) with GAME_SERVER_URL pointing the game at it. Arguments go to the
# Player: a file of commands; without one it reads commands from standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Game.sln -v q -nologo -clp:ErrorsOnly
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port 5080 --tcp-port 50001 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 2
GAME_SERVER_URL=http://127.0.0.1:5080/ GAME_DATA_DIR="${GAME_DATA_DIR:-playerdata}" \
  dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"
