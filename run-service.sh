#!/usr/bin/env bash
# Starts the service under mono-service in the install layout it expects (README, "Start the service"):
#   <root>/Service/ObvoTiaService.exe, <root>/Configures/backup.db, <root>/lanconfig.ini, <root>/telriRel Windows Backup.exe
# The root is the client's folder; the schtasks.exe stand-in in stubs/host comes first on PATH.
set -euo pipefail
cd "$(dirname "$0")"
root="$(mkdir -p "${1:-run}" && cd "${1:-run}" && pwd)"
dotnet build ObvoTia/ObvoTia.csproj -nologo -v:q >/dev/null
mkdir -p "$root/Service" "$root/Configures"
cp -r ObvoTia/bin/Debug/net48/. "$root/Service/"
[ -f "$root/lanconfig.ini" ] || printf '[Settings]\nAutoStart=True\n' > "$root/lanconfig.ini"
[ -e "$root/telriRel Windows Backup.exe" ] || touch "$root/telriRel Windows Backup.exe"
export PATH="$PWD/stubs/host:$PATH" MONO_IOMAP=all
exec mono-service --no-daemon -d:"$root/Service" -l:"$root/service.lock" -m:ObvoTia "$root/Service/ObvoTiaService.exe"
