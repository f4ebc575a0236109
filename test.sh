#!/usr/bin/env bash
# Builds everything, starts the service and what it needs (services.sh), runs 002_Tests, then
# 001_Tests against the service, and stops all that it started, pass or fail.
set -u
cd "$(dirname "$0")"
trap 'bash services.sh stop' EXIT
dotnet build Autoplanning.sln -nologo || exit 1
bash services.sh start || exit 1
dotnet test 002_Tests --no-build &&
  SSL_CERT_DIR="$HOME/.aspnet/dev-certs/trust:/usr/lib/ssl/certs" dotnet test 001_Tests --no-build
