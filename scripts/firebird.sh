#!/usr/bin/env bash
# Installs the Firebird 3.0 server when it is missing, starts it and recreates the CoreApi
# database from src/CoreApi/Database/schema.sql. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."
DB=/var/lib/firebird/3.0/data/coreapi.fdb

if ! command -v isql-fb >/dev/null; then
  apt-get update
  echo "firebird3.0-server shared/firebird/sysdba_password/first_install password masterkey" | debconf-set-selections
  DEBIAN_FRONTEND=noninteractive apt-get install -y firebird3.0-server
fi

service firebird3.0 start || true
for i in $(seq 60); do
  (echo > /dev/tcp/127.0.0.1/3050) 2>/dev/null && break
  sleep 1
done

rm -f "$DB"
{ echo "CREATE DATABASE '127.0.0.1:$DB' USER 'SYSDBA' PASSWORD 'masterkey' DEFAULT CHARACTER SET UTF8;"
  cat src/CoreApi/Database/schema.sql; } | isql-fb -q -bail
echo "Firebird database ready: $DB"
