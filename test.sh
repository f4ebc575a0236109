#!/usr/bin/env bash
# Builds everything, starts the services (services.sh), runs 002_Tests, and stops what it
# started, pass or fail.
set -u
cd "$(dirname "$0")"
trap 'bash services.sh stop' EXIT
bash services.sh start || exit 1
dotnet build Autoplanning.sln -nologo && dotnet test 002_Tests --no-build
