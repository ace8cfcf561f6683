#!/usr/bin/env bash
# Installs what the tests and the site need and is missing: Mono (runs the net48 builds),
# nginx and fastcgi-mono-server4 (host the site), sqlite3, Azurite (blob storage), and the
# empty MIME registry key that UploadDownloadService opens.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v nginx >/dev/null || missing+=(nginx-light)
command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
command -v sqlite3 >/dev/null || missing+=(sqlite3)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

if [ ! -x "$root/.run/azurite/node_modules/.bin/azurite-blob" ]; then
    npm install --prefix "$root/.run/azurite" azurite@3 --no-audit --no-fund >/dev/null
fi

# Mono keeps HKEY_CLASSES_ROOT under /etc/mono/registry in lower case and cannot hold the MIME
# database's key names: the empty key stands in, and content types come out empty.
mkdir -p "/etc/mono/registry/ClassesRoot/mime/database/content type"
