#!/usr/bin/env bash
# Installs what is missing, builds everything, starts Azurite and the site (with the SQL Server
# stand-in, see start-site.sh), runs all the tests, then stops what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
"$root/scripts/setup.sh"

AZURITE_PORT=${AZURITE_PORT:-10000}
SQL_PORT=${SQL_PORT:-1433}
SITE_PORT=${SITE_PORT:-8080}
export AZURITE_ACCOUNTS="norrania:bm9ycmFuaWEtYXp1cml0ZS10ZXN0LWtleS0wMDAwMDA="
export AZURE_BLOB_ENDPOINT="http://127.0.0.1:$AZURITE_PORT/{0}"
export SITE_URL="http://127.0.0.1:$SITE_PORT/"
export ProjectsDb="Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=Norrania;User ID=norrania;Password=norrania"

run=$(mktemp -d)
pids=()
stop() { for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done; wait 2>/dev/null || true; rm -rf "$run"; }
trap stop EXIT

wait_port() { for _ in $(seq 1 120); do (echo >"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.5; done; echo "port $1 did not open" >&2; return 1; }

mkdir -p "$run/azurite"
"$root/.run/azurite/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort "$AZURITE_PORT" \
    --location "$run/azurite" --skipApiVersionCheck --loose --disableTelemetry >"$run/azurite.log" 2>&1 &
pids+=($!)
wait_port "$AZURITE_PORT"

dotnet build "$root/Norrania.sln" -nologo -v q
SQL_PORT=$SQL_PORT SITE_PORT=$SITE_PORT DATA_DIR="$run/site" "$root/scripts/start-site.sh" &
pids+=($!)
wait_port "$SITE_PORT"
set +e
dotnet test "$root/tests/Norrania.Tests" --no-build -nologo 2>&1 | tee "$run/test.log"
status=${PIPESTATUS[0]}
set -e
grep -oE 'Failed: +[0-9]+, Passed: +[0-9]+' "$run/test.log" | tail -1 | awk '{ print $4 " passed, " $2+0 " failed" }'
exit "$status"
