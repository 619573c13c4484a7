#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, starts the stand-ins and mirrors on their own ports with
# fresh data, and runs every test under Xvfb.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
export AU2_STATE=$(mktemp -d /tmp/au2-tests-XXXXXX) AU2_SQL_PORT=14334 AU2_FTP_PORT=2151 AU2_S3_PORT=4569
dotnet build -c Release "$root/src/AutoUpdate2.csproj" >/dev/null
dotnet build -c Release "$root/stubs/SqlServer/SqlServer.csproj" >/dev/null
dotnet build -c Release "$root/tests/AutoUpdate2.Tests/AutoUpdate2.Tests.csproj" >/dev/null
trap 'pkill -f "$AU2_STATE" || true' EXIT
source "$root/stubs/services.sh"
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x900x24" mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$root/tests/AutoUpdate2.Tests/bin/Release/AutoUpdate2.Tests.dll" -parallel none -noshadow | tee "$AU2_STATE/xunit.log"
status=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$AU2_STATE/xunit.log" |
    while read -r total errors failed skipped; do
        echo "tests: $((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
    done
exit "$status"
