#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono inside Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/SqlServerStandIn -c Release -nologo -v q
dotnet build tests/MideVel.Tests -c Release -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
MONO_IOMAP=all timeout 1200 xvfb-run -a mono "$runner" tests/MideVel.Tests/bin/Release/net48/MideVel.Tests.dll -parallel none | tee /tmp/midevel-tests.log
rc=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' /tmp/midevel-tests.log | tail -1)
total=$(echo "$summary" | sed 's/Total: \([0-9]*\).*/\1/'); errors=$(echo "$summary" | sed 's/.*Errors: \([0-9]*\).*/\1/'); failed=$(echo "$summary" | sed 's/.*Failed: \([0-9]*\)/\1/')
echo "$((total - errors - failed)) passed, $((errors + failed)) failed"
exit $rc
