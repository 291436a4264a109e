#!/usr/bin/env bash
# Starts the program: builds, starts the game server stand-in on 127.0.0.1, then the Player (the
# stand-in for the Unity player) with GAME_SERVER_URL pointing the game at it. Arguments go to the
# Player: a file of commands; without one it reads commands from standard input.
# Settings: GAME_PORT / GAME_TCP_PORT (5080 / 50001), GAME_DATA_DIR (playerdata), ARTIFACTS (a
# build folder of its own), GAME_REPLIES (another replies folder: its path from the top folder,
# e.g. stubs/GameServer/replies-new; a folder that does not exist stops the server), NO_BUILD (run what is built).
set -euo pipefail
cd "$(dirname "$0")/.."
bin=stubs/GameServer/bin/Debug/net10.0 pbin=stubs/Player/bin/Debug/net10.0 build=()
if [ -n "${ARTIFACTS:-}" ]; then
  build=(--artifacts-path "$ARTIFACTS") bin="$ARTIFACTS/bin/GameServer/debug" pbin="$ARTIFACTS/bin/Player/debug"
fi
[ -n "${NO_BUILD:-}" ] || dotnet build Game.sln "${build[@]}" -v q -nologo -clp:ErrorsOnly
dotnet "$bin/GameServer.dll" --port "${GAME_PORT:-5080}" --tcp-port "${GAME_TCP_PORT:-50001}" ${GAME_REPLIES:+--replies "$GAME_REPLIES"} &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 2
kill -0 $server 2>/dev/null || exit 1
GAME_SERVER_URL="http://127.0.0.1:${GAME_PORT:-5080}/" GAME_DATA_DIR="${GAME_DATA_DIR:-playerdata}" \
  dotnet "$pbin/Player.dll" "$@"
