#!/usr/bin/env bash
# Builds everything and runs all tests under Mono; ends with the line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Backup.sln -nologo -v:q || exit 1
runner_dir="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48"
passed=0; failed=0; rc=0
for dll in tests/*/bin/Debug/net48/*Tests.dll; do
  # The runner runs from the test folder: the client finds its engine beside the entry assembly.
  cp -n "$runner_dir"/* "$(dirname "$dll")/"
  # A run that hangs must not hang CI: each runner gets 10 minutes (a normal run takes under one) and a timed-out run fails.
  out="$(timeout -k 30 600 mono "$(dirname "$dll")/xunit.console.exe" "$dll" -noshadow -noappdomain 2>&1)"; code=$?
  echo "$out"
  [ $code -ne 124 ] && [ $code -ne 137 ] || echo "$(basename "$dll"): timed out (10 minutes)"
  line="$(echo "$out" | grep -E 'Total: [0-9]+' | tail -n 1)"
  [ $code -ne 124 ] && [ $code -ne 137 ] || line=""
  total="$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')"
  fails="$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')"
  errs="$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')"
  skips="$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')"
  [ -n "$line" ] || { fails=1; total=1; errs=0; skips=0; }
  passed=$((passed + total - fails - errs - skips)); failed=$((failed + fails + errs))
  [ $code -eq 0 ] || rc=1
done
echo "$passed passed, $failed failed"
[ $rc -eq 0 ] && [ $failed -eq 0 ]
