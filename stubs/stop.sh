#!/usr/bin/env bash
# Stops the stand-in server that start.sh started, by its pid.
here=$(cd "$(dirname "$0")" && pwd)
pidfile="$here/data/server.pid"
if [ -f "$pidfile" ]; then
    kill "$(cat "$pidfile")" 2>/dev/null || true
    rm -f "$pidfile"
fi
