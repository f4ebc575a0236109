#!/usr/bin/env bash
# Starts or stops, each with fresh data, the service and what it needs on this machine: the
# MongoDB stand-in (stubs/MongoStandIn) on 127.0.0.1:27017, Azurite (blob storage) on
# 127.0.0.1:10000 with the containers drws and previews, then the web service on
# https://localhost:44343 with the ASP.NET Core development certificate.
# Usage: bash services.sh start | stop
set -eu
cd "$(dirname "$0")"
run=.services

wait_port() {
  for _ in $(seq 60); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 1; done
  echo "services: nothing answers on port $1 (see $run/*.log)" >&2; return 1
}

# Runs a command in a process group of its own, so that stop ends it with its children.
start_in_background() {
  setsid "${@:2}" > "$run/$1.log" 2>&1 &
  echo $! > "$run/$1.pid"
}

case "${1:-}" in
start)
  [ -d node_modules ] || npm ci --no-audit --no-fund
  dotnet build stubs/MongoStandIn -nologo -v q
  dotnet build 003_AutoplanningWeb -nologo -v q
  # Exits non-zero here though the certificate is made: OpenSSL clients trust it through
  # SSL_CERT_DIR="$HOME/.aspnet/dev-certs/trust:/usr/lib/ssl/certs".
  dotnet dev-certs https --trust > /dev/null 2>&1 || true
  mkdir -p "$run"
  start_in_background mongo dotnet stubs/MongoStandIn/bin/Debug/net10.0/MongoStandIn.dll
  start_in_background azurite node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --inMemoryPersistence --disableTelemetry
  wait_port 27017
  wait_port 10000
  node -e '
    const { BlobServiceClient } = require("@azure/storage-blob");
    const blobs = BlobServiceClient.fromConnectionString("UseDevelopmentStorage=true");
    Promise.all(["drws", "previews"].map(c => blobs.getContainerClient(c).createIfNotExists()))
      .catch(e => { console.error(e.message); process.exit(1); });'
  start_in_background web dotnet run --no-build --project 003_AutoplanningWeb
  wait_port 44343
  echo "The service listens on https://localhost:44343; bash services.sh stop stops it all."
  ;;
stop)
  for pid in "$run"/*.pid; do
    [ -e "$pid" ] || continue
    kill -- "-$(cat "$pid")" 2>/dev/null || true
    for _ in $(seq 50); do kill -0 "$(cat "$pid")" 2>/dev/null || break; sleep 0.2; done
    rm -f "$pid"
  done
  ;;
*)
  echo "usage: bash services.sh start | stop" >&2; exit 2
  ;;
esac
