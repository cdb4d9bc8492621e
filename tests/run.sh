#!/usr/bin/env bash
# Runs the xunit tests under Mono (and Xvfb, for the tray's window) and prints "N passed, N failed".
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
export HOME_TMP=$(mktemp -d)
export IGCC_LOCAL_FOLDER="$HOME_TMP/LocalState" MONO_REGISTRY_PATH="$HOME_TMP/registry"
# The tray's single-instance pipe lives in the temp folder: keep the tests' tray apart from other trays.
export TMPDIR="$HOME_TMP"
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
# A home of their own keeps Mono's HKCU registry and the logs of the tests apart from the user's.
export HOME="$HOME_TMP/home"; mkdir -p "$HOME"
xml="$HOME_TMP/results.xml"
timeout 1500 xvfb-run -a mono "$runner" "${TESTS_DLL:-tests/bin/Release/net48/Tests.dll}" -xml "$xml" -noshadow "$@" > "$HOME_TMP/log.txt" 2>&1
code=$?
cat "$HOME_TMP/log.txt"
if [ -f "$xml" ]; then
  python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
t = ET.parse(sys.argv[1]).getroot()
p = sum(int(a.get('passed', 0)) for a in t.iter('assembly'))
f = sum(int(a.get('failed', 0)) + int(a.get('errors', 0) or 0) for a in t.iter('assembly'))
print(f"{p} passed, {f} failed")
sys.exit(1 if f or p == 0 else 0)
PY
else
  echo "0 passed, 1 failed"; exit 1
fi
