#!/usr/bin/env bash
# Installs what the build, the run and the tests need, starts MariaDB and loads the schema.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v mariadb >/dev/null; then
  apt-get update
  apt-get install -y mono-devel mariadb-server
fi
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS walkin;
  CREATE USER IF NOT EXISTS 'walkin'@'localhost' IDENTIFIED BY 'walkin';
  GRANT ALL ON walkin.* TO 'walkin'@'localhost';"
mariadb walkin < src/Database/schema.sql
