#!/usr/bin/env bash
# Builds and starts the site, runs the tests in tests/ and stops what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
"$root/start.sh"
trap '"$root/start.sh" stop' EXIT
dotnet test "$root/tests/PelviNix.Tests.csproj" -nologo
