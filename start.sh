#!/usr/bin/env bash
# Runs the built GotLyricsConsole.exe under Mono with the given arguments, with the lyric sites'
# stand-in (stubs/lyricsites) started on a free port as its HTTP proxy. Build first: dotnet build
here=$(cd "$(dirname "$0")" && pwd)
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
python3 "$here/stubs/lyricsites/lyricsites.py" "$port" &
sites=$!
trap 'kill $sites' EXIT
for i in $(seq 50); do (: < "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
http_proxy="http://127.0.0.1:$port" mono "$here/GotLyricsConsole/bin/Debug/net48/GotLyricsConsole.exe" "$@"
