#!/bin/bash
# Starts the launcher host against the local stand-ins (Parse data file, account service and
# file servers from stubs/servers/servers.py). Usage, from anywhere: bash example/start.sh [host args]
# HTTP_PORT / FTP_PORT override the stand-in servers' ports (defaults 8765 / 2121);
# BRALALOR_FTP_USER / BRALALOR_FTP_PASSWORD the FTP login that the servers take and the launcher gives.
set -u

REPO="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
cd "$REPO" || exit 1
HTTP_PORT="${HTTP_PORT:-8765}"
FTP_PORT="${FTP_PORT:-2121}"
export BRALALOR_FTP_USER="${BRALALOR_FTP_USER:-FTP_USER_PLACEHOLDER}"
export BRALALOR_FTP_PASSWORD="${BRALALOR_FTP_PASSWORD:-FTP_PASSWORD_PLACEHOLDER}"
HOST_DLL="example/bin/Release/net10.0/LauncherHost.dll"

dotnet build example/Example.csproj -c Release -v q -nologo || { echo "start.sh: build failed" >&2; exit 1; }
[ -f "$HOST_DLL" ] || { echo "start.sh: $HOST_DLL not found after build" >&2; exit 1; }

WORKDIR="$(mktemp -d)"
SERVERS_PID=""
cleanup() {
	if [ -n "$SERVERS_PID" ] && kill -0 "$SERVERS_PID" 2>/dev/null; then
		kill -TERM "$SERVERS_PID" 2>/dev/null
		for _ in $(seq 50); do kill -0 "$SERVERS_PID" 2>/dev/null || break; sleep 0.1; done
		kill -KILL "$SERVERS_PID" 2>/dev/null
	fi
	rm -rf "$WORKDIR"
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

# Server logs go to a file so they do not mix with the host's console.
/usr/bin/python3 stubs/servers/servers.py "$WORKDIR" --http-port "$HTTP_PORT" --ftp-port "$FTP_PORT" \
	>"$WORKDIR/servers.out" 2>"$WORKDIR/servers.log" </dev/null &
SERVERS_PID=$!

ready=""
for _ in $(seq 150); do
	if grep -qx "servers ready" "$WORKDIR/servers.out" 2>/dev/null; then ready=1; break; fi
	kill -0 "$SERVERS_PID" 2>/dev/null || break
	sleep 0.1
done
if [ -z "$ready" ]; then
	if kill -0 "$SERVERS_PID" 2>/dev/null; then
		echo "start.sh: stand-in servers did not become ready within 15 s; their log:" >&2
	else
		echo "start.sh: stand-in servers failed to start (ports $HTTP_PORT/$FTP_PORT in use?); their log:" >&2
	fi
	cat "$WORKDIR/servers.log" >&2
	exit 1
fi

# The Parse records are a copy kept under the home folder, so sign-ups last from one start to the
# next; their download and screenshot links name this start's HTTP port.
export PARSE_DATA_FILE="$HOME/.local/share/launcher-stand-ins/parse-data.json"
mkdir -p "$(dirname "$PARSE_DATA_FILE")"
[ -f "$PARSE_DATA_FILE" ] || cp stubs/servers/parse-data.json "$PARSE_DATA_FILE"
sed -i "s#127\.0\.0\.1:[0-9]*/#127.0.0.1:$HTTP_PORT/#g" "$PARSE_DATA_FILE"
export BRALALOR_FTP_URL="ftp://127.0.0.1:$FTP_PORT/"
export BRALALOR_AUTH_URL="http://127.0.0.1:$HTTP_PORT/v1/auth/"

dotnet "$HOST_DLL" "$@"
