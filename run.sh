#!/usr/bin/env bash
# Builds and tests the launcher, or starts it as a user would, on this machine:
#   bash run.sh test               builds and runs the tests
#   bash run.sh start [folder]     starts the launcher in a game folder (default: a new empty one)
# Both install what the machine lacks and start Azurite and the game's server stand-in
# (stubs/game-server.js), and stop them when they end.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD

need=()
for p in mono-runtime mono-devel libmono-system-windows-forms4.0-cil libmono-system-io-compression4.0-cil \
    libmono-system-io-compression-filesystem4.0-cil libmono-system-net-http4.0-cil \
    libmono-system-runtime-serialization4.0-cil libmono-system-xml-linq4.0-cil fonts-liberation xvfb xauth xdotool; do
  dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends "${need[@]}" >/dev/null
fi
[ -d stubs/node_modules ] || (cd stubs && npm ci --silent)

# Windows' dialog font as Liberation Sans, so that the window keeps its size under Mono.
export FONTCONFIG_FILE=$root/stubs/fonts.conf

work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$work"' EXIT
stubs/node_modules/.bin/azurite --silent --inMemoryPersistence --disableTelemetry --skipApiVersionCheck --loose \
  --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1 >"$work/azurite.log" 2>&1 &
export LAUNCH_LOG=$work/launches.log
node stubs/game-server.js "$LAUNCH_LOG" &
for port in 10000 10002 7071; do
  for _ in $(seq 100); do (echo >/dev/tcp/localhost/$port) 2>/dev/null && break; sleep 0.2; done
done
display() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1024x768x24" "$@"; fi; }

case "${1:-}" in
test)
  display dotnet test tests/VecterLauncher.Tests "${@:2}"
  ;;
start)
  dotnet build stubs/Setup -nologo -v q -clp:ErrorsOnly
  setup() { mono "$root/stubs/Setup/bin/Debug/net48/Setup.exe" UseDevelopmentStorage=true "$@"; }
  setup init
  setup launcher
  mkdir -p "$work/1.0.0" "$work/1.0.1"
  cp stubs/Vecter/bin/Debug/net48/Vecter.exe "$work/1.0.0/"
  for v in 1.0.0 1.0.1; do
    echo "{\"VersionNumber\":\"$v\"}" >"$work/$v/version.json"
    (cd "$work/$v" && python3 -m zipfile -c gameFiles.zip * && setup game $v "$([ $v = 1.0.0 ] && echo full || echo patch)")
  done
  (cd "$work" && touch Kai-Marlow-{Crimson-Horizon,Enter-the-Void,Glitchout,Neon-Hyperway,Wireframe-Velocity}.mp3 && setup song *.mp3)
  game=${2:-$(mktemp -d)}
  mkdir -p "$game"
  (cd "$game" && display mono "$root/src/bin/Debug/net48/VecterLauncher.exe")
  sleep 1
  echo "game folder $game:"; (cd "$game" && find . -type f | sort)
  echo "launches reported to the game's server:"; cat "$LAUNCH_LOG" 2>/dev/null || true
  ;;
*)
  sed -n '2,6p' "$0"; exit 2
  ;;
esac
