#!/usr/bin/env bash
# Starts AutoUpdate2 here: builds it, starts the stand-ins and mirrors (stubs/services.sh), lays out a POS
# folder with the built program beside VeldeBex.Config, NPOS.version and NPOSFTP.ini, and runs it there.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dotnet build -c Release "$root/src/AutoUpdate2.csproj" >/dev/null
dotnet build -c Release "$root/stubs/SqlServer/SqlServer.csproj" >/dev/null
source "$root/stubs/services.sh"

pos="$AU2_STATE/pos"
mkdir -p "$pos"
cp "$root"/src/bin/Release/*.dll "$root"/src/bin/Release/AutoUpdate2.exe "$pos/"
for file in VeldeBex.Config NPOS.version; do
    [ -f "$pos/$file" ] || sed "s/14333/$AU2_SQL_PORT/" "$root/stubs/pos/$file" > "$pos/$file"
done
sed "s/2121/$AU2_FTP_PORT/" "$root/stubs/pos/NPOSFTP.ini" > "$pos/NPOSFTP.ini"

cd "$pos"
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
    exec mono AutoUpdate2.exe
else
    exec xvfb-run -a -s "-screen 0 1280x900x24" mono AutoUpdate2.exe
fi
