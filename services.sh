#!/usr/bin/env bash
# Starts or stops, each with fresh data, what the service and the tests need on this machine:
# the MongoDB stand-in (stubs/MongoStandIn) on 127.0.0.1:27017, and Azurite (blob storage) on
# 127.0.0.1:10000 with the containers drws and previews.
# Usage: bash services.sh start | stop
set -eu
cd "$(dirname "$0")"
run=.services

wait_port() {
  for _ in $(seq 60); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 1; done
  echo "services: nothing answers on port $1 (see $run/*.log)" >&2; return 1
}

case "${1:-}" in
start)
  [ -d node_modules ] || npm ci --no-audit --no-fund
  dotnet build stubs/MongoStandIn -nologo -v q
  mkdir -p "$run"
  dotnet stubs/MongoStandIn/bin/Debug/net10.0/MongoStandIn.dll > "$run/mongo.log" 2>&1 &
  echo $! > "$run/mongo.pid"
  node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --inMemoryPersistence --disableTelemetry > "$run/azurite.log" 2>&1 &
  echo $! > "$run/azurite.pid"
  wait_port 27017
  wait_port 10000
  node -e '
    const { BlobServiceClient } = require("@azure/storage-blob");
    const blobs = BlobServiceClient.fromConnectionString("UseDevelopmentStorage=true");
    Promise.all(["drws", "previews"].map(c => blobs.getContainerClient(c).createIfNotExists()))
      .catch(e => { console.error(e.message); process.exit(1); });'
  ;;
stop)
  for pid in "$run"/*.pid; do
    [ -e "$pid" ] || continue
    kill "$(cat "$pid")" 2>/dev/null || true
    for _ in $(seq 50); do kill -0 "$(cat "$pid")" 2>/dev/null || break; sleep 0.2; done
    rm -f "$pid"
  done
  ;;
*)
  echo "usage: bash services.sh start | stop" >&2; exit 2
  ;;
esac
