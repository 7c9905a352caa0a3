#!/usr/bin/env bash
# Stand-in for SQL Server: SQL Server can't run on these machines, so this installs and starts
# Debian's MariaDB on localhost, with the database selravo and the user selravo (password selravo).
# Quick when all of it is already there.
set -euo pipefail

if ! command -v mariadbd >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q mariadb-server >/dev/null
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  (mariadbd --user=mysql >/tmp/mariadb.log 2>&1 &)
  for _ in $(seq 1 60); do
    mariadb-admin ping --silent >/dev/null 2>&1 && break
    sleep 1
  done
  mariadb-admin ping --silent >/dev/null 2>&1 || { cat /tmp/mariadb.log >&2; exit 1; }
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS selravo;
CREATE USER IF NOT EXISTS 'selravo'@'localhost' IDENTIFIED BY 'selravo';
GRANT ALL PRIVILEGES ON selravo.* TO 'selravo'@'localhost';
SQL
