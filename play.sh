#!/usr/bin/env bash
# Builds and starts the battle server stand-in (its options pass through, e.g. --players 2),
# then the game, which reads device commands from standard input.
set -e
cd "$(dirname "$0")"
dotnet build example/Example.csproj -nologo -v q
dotnet build stubs/BattleServer/BattleServer.csproj -nologo -v q
mono stubs/BattleServer/bin/Debug/net48/BattleServer.exe "$@" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
mono example/bin/Debug/net48/EatGame.Example.exe
