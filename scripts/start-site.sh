#!/usr/bin/env bash
# Starts the site as the Azure web role would run it: the SQL Server stand-in (with the projects
# schema), fastcgi-mono-server4 with the built site, and nginx in front; prints the site's address
# and runs until stopped (Ctrl-C), then stops what it started. Installs what is missing
# (scripts/setup.sh) and builds first. The role setting ProjectsDb is passed as an environment
# variable.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
"$root/scripts/setup.sh"
dotnet build "$root/Norrania.sln" -nologo -v q
site="$root/002_NorraniaWebApp/src"

SQL_PORT=${SQL_PORT:-1433}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SITE_PORT=${SITE_PORT:-8080}
DATA_DIR=${DATA_DIR:-$root/.run/site}
export ProjectsDb="Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=Norrania;User ID=norrania;Password=norrania"

mkdir -p "$DATA_DIR/tmp"
pids=()
stop() { for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done; wait 2>/dev/null || true; }
trap stop EXIT
trap 'exit 0' INT TERM

wait_port() { for _ in $(seq 1 120); do (echo >"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.5; done; echo "port $1 did not open" >&2; return 1; }

mono "$root/stubs/SqlServer/bin/Debug/net48/SqlServer.exe" "$SQL_PORT" "$DATA_DIR/norrania.db" \
    "$root/001_NorraniaRepositories/sql/Projects.sql" >"$DATA_DIR/sqlserver.log" 2>&1 &
pids+=($!)
wait_port "$SQL_PORT"

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" >"$DATA_DIR/fastcgi.log" 2>&1 &
pids+=($!)
wait_port "$FASTCGI_PORT"

cat >"$DATA_DIR/nginx.conf" <<CONF
daemon off;
pid $DATA_DIR/nginx.pid;
error_log $DATA_DIR/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $DATA_DIR/tmp/body;
    fastcgi_temp_path $DATA_DIR/tmp/fastcgi;
    proxy_temp_path $DATA_DIR/tmp/proxy;
    uwsgi_temp_path $DATA_DIR/tmp/uwsgi;
    scgi_temp_path $DATA_DIR/tmp/scgi;
    server {
        listen 127.0.0.1:$SITE_PORT;
        location / {
            root $site;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            fastcgi_index Default.aspx;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$DATA_DIR/nginx.conf" &
pids+=($!)
wait_port "$SITE_PORT"

echo "Site: http://127.0.0.1:$SITE_PORT/"
wait
