#!/usr/bin/env bash
# Creates the role etl (password etl) and the databases etl_staging (schema staging) and
# etl_warehouse (schema warehouse) on the local PostgreSQL, and loads staging.sql and warehouse.sql
# into them. Both databases are dropped and created anew on each run. Run it as root or postgres.
set -euo pipefail
cd "$(dirname "$0")"

admin() {
  if [ "$(id -un)" = postgres ]; then psql -X -q -v ON_ERROR_STOP=1 "$@"; else runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@"; fi
}

admin -c "do \$\$ begin if not exists (select from pg_roles where rolname = 'etl') then create role etl login password 'etl'; end if; end \$\$"
for pair in etl_staging:staging etl_warehouse:warehouse; do
  db=${pair%%:*} schema=${pair##*:}
  admin -c "drop database if exists $db with (force)"
  admin -c "create database $db owner etl"
  PGPASSWORD=etl psql -X -q -v ON_ERROR_STOP=1 -h localhost -U etl -d "$db" \
    -c "create schema $schema" -c "set search_path to $schema" -f "$schema.sql"
done
