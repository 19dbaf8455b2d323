#!/usr/bin/env bash
# Starts PostgreSQL on this machine and (re)creates the lannevel database from schema.sql and data.sql.
set -euo pipefail
cd "$(dirname "$0")"
service postgresql start >/dev/null
until pg_isready -q -h localhost; do sleep 1; done
run() { su postgres -c "psql -q -v ON_ERROR_STOP=1 $*"; }
run "-c \"DROP DATABASE IF EXISTS lannevel\""
run "-c \"DROP ROLE IF EXISTS lannevel\""
run "-c \"CREATE ROLE lannevel LOGIN PASSWORD 'lannevel'\""
run "-c \"CREATE DATABASE lannevel OWNER lannevel\""
PGPASSWORD=lannevel psql -q -v ON_ERROR_STOP=1 -h localhost -U lannevel -d lannevel -f schema.sql -f data.sql
