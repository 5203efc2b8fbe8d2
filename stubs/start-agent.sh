#!/usr/bin/env bash
# Starts the stand-in Foundation Services and then the notification agent from bin/, with what they
# need from stubs/ (cmd.exe on PATH) and the settings below; the agent gets this script's arguments.
# Ctrl+C ends both.
set -eu
stubs=$(cd "$(dirname "$0")" && pwd)
bin="$stubs/../bin"
export PATH="$stubs:$PATH"
export STANDIN_PORT="${STANDIN_PORT:-8731}"
export STANDIN_NOTIFICATIONS="${STANDIN_NOTIFICATIONS:-$bin/notifications.xml}"
mono "$bin/Torritix.FoundationServices.exe" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/localhost/$STANDIN_PORT") 2>/dev/null; do sleep 0.2; done
cd "$bin"
mono LANLAREL.NotificationAgent.exe "$@"
