#!/usr/bin/env bash
# Starts or stops the stand-ins of the outside pieces: Azurite (blob 10000, queue 10001) and the stub update
# service (default http://127.0.0.1:5080), both on 127.0.0.1. Usage: stubs/standins.sh start|stop|run COMMAND...
# run starts them, runs the command with ZENTATO_SERVICE_URI pointing at the stub service, then stops them.
set -euo pipefail

here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
run="$here/.azurite/run"
service_url="${STUB_SERVICE_URL:-http://127.0.0.1:5080}"
azurite_version="3.37.0"

wait_for() { # url name pidfile
  for _ in $(seq 1 120); do
    if curl -s -o /dev/null "$1"; then return 0; fi
    if ! kill -0 "$(cat "$3")" 2>/dev/null; then echo "$2 ended while starting; see $run/$2.log" >&2; return 1; fi
    sleep 0.5
  done
  echo "$2 did not answer at $1; see $run/$2.log" >&2
  return 1
}

start() {
  mkdir -p "$run"
  if [ ! -x "$here/.azurite/node_modules/.bin/azurite" ]; then
    npm install --prefix "$here/.azurite" "azurite@$azurite_version" --no-audit --no-fund --loglevel=error
  fi
  if ! dotnet build "$here/Zentato.Publisher.StubService/Zentato.Publisher.StubService.csproj" -c Release -o "$run/service" -v q -nologo >"$run/build.log" 2>&1; then
    cat "$run/build.log" >&2; return 1
  fi

  "$here/.azurite/node_modules/.bin/azurite" --inMemoryPersistence --skipApiVersionCheck --disableTelemetry --silent \
    --blobHost 127.0.0.1 --blobPort 10000 --queueHost 127.0.0.1 --queuePort 10001 --tableHost 127.0.0.1 \
    >"$run/azurite.log" 2>&1 &
  echo $! >"$run/azurite.pid"

  (cd "$run/service" && exec dotnet Zentato.Publisher.StubService.dll --urls "$service_url" \
    --DataFile "$here/stub-data.json") >"$run/service.log" 2>&1 &
  echo $! >"$run/service.pid"

  if ! { wait_for "http://127.0.0.1:10000/" azurite "$run/azurite.pid" &&
          wait_for "http://127.0.0.1:10001/" azurite "$run/azurite.pid" &&
          wait_for "$service_url/stub/health" service "$run/service.pid"; }; then
    stop; return 1
  fi
  echo "stand-ins up: service $service_url, blob http://127.0.0.1:10000, queue http://127.0.0.1:10001"
}

stop() {
  for name in service azurite; do
    if [ -f "$run/$name.pid" ]; then
      pid="$(cat "$run/$name.pid")"
      kill "$pid" 2>/dev/null || true
      for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
      rm -f "$run/$name.pid"
    fi
  done
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  run) shift; trap stop EXIT; start; ZENTATO_SERVICE_URI="$service_url" "$@" ;;
  *) echo "usage: $0 start|stop|run COMMAND..." >&2; exit 2 ;;
esac
