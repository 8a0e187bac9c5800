#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests for net48, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/IxraDex.Tests.csproj -c Release -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Release/net48
set +e
xvfb-run -a mono "$runner" IxraDex.Tests.dll -parallel none -noshadow | tee /tmp/ixradex-tests.$$.log
rc=${PIPESTATUS[0]}
set -e
# xunit's summary as the plain closing line: "Total: T, Errors: E, Failed: F, Skipped: S".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/ixradex-tests.$$.log |
  awk '{t+=$1; e+=$2; f+=$3; s+=$4} END {printf "Tests: %d passed, %d failed, %d skipped\n", t-e-f-s, e+f, s}'
rm -f /tmp/ixradex-tests.$$.log
exit $rc
