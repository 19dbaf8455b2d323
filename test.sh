#!/usr/bin/env bash
# Builds everything and runs the tests under Mono (PostgreSQL with the shipped schema must be running).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LanneVel.slnx -v q -nologo
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mono "$runner" tests/bin/Debug/net48/LanneVel.Tests.dll -noshadow | tee /tmp/lannevel-tests.log
awk '/Total:/ { gsub(",", ""); t=$3; f=$7 } END { print (t - f) " passed, " f " failed" }' /tmp/lannevel-tests.log
