#!/usr/bin/env bash
# Starts a local MariaDB for CommonLib on 127.0.0.1 (installing it when missing),
# creates the logbook database, its user and the schema, then runs the given
# command with LOGBOOK_CONNSTRING pointing at that server.
set -euo pipefail
cd "$(dirname "$0")/.."
export PATH="$PATH:/usr/sbin"
DIR=/tmp/commonlib-mariadb
PORT=3307

if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin --socket="$DIR/sock" ping >/dev/null 2>&1; then
    if [ ! -d "$DIR/data" ]; then
        mkdir -p "$DIR"
        mariadb-install-db --user="$(id -un)" --datadir="$DIR/data" >"$DIR/install.log"
    fi
    setsid mariadbd --user="$(id -un)" --datadir="$DIR/data" --socket="$DIR/sock" \
        --bind-address=127.0.0.1 --port="$PORT" --skip-name-resolve \
        --pid-file="$DIR/pid" --log-error="$DIR/error.log" </dev/null >/dev/null 2>&1 &
    for i in $(seq 60); do
        mariadb-admin --socket="$DIR/sock" ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb --socket="$DIR/sock" -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS logbook;
CREATE USER IF NOT EXISTS 'logbook_user'@'127.0.0.1' IDENTIFIED BY 'logbook_local';
GRANT ALL ON logbook.* TO 'logbook_user'@'127.0.0.1';
SQL
mariadb --socket="$DIR/sock" -uroot logbook <src/DataAccessLayer/schema.sql

export LOGBOOK_CONNSTRING="server=127.0.0.1;port=$PORT;uid=logbook_user;pwd=logbook_local;database=logbook;charset=utf8;SslMode=none"
"$@"
