#!/bin/bash
# Builds everything and runs the tests against a SQL Server stand-in started for this run.
# usage: ./test.sh        (needs mono-complete; prints "N passed, N failed" last)
set -uo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run=$root/.run-test
rm -rf "$run"; mkdir -p "$run/data" "$run/mail"
cd "$root"

build() { dotnet build "$1" -nologo -v:q -clp:NoSummary || exit 1; }
build stubs/TdsStandin/TdsStandin.csproj
build stubs/PxPayHost/PxPayHost.csproj
build stubs/EpayHost/EpayHost.csproj
build stubs/GiftCardHost/GiftCardHost.csproj
for p in tests/*/*.csproj; do build "$p"; done

# Mono's System.Transactions with the TransactionScope fix (see stubs/patch-system-transactions.sh)
stubs/patch-system-transactions.sh "$run/gac" || exit 1
export MONO_GAC_PREFIX="$run/gac"

# The Windows time-zone id the code names (TimezoneService: "AUS Eastern Standard Time") added to a copy
# of this machine's tz database; Mono reads the zones from TZDIR.
mkdir -p "$run/zoneinfo"; ln -sfn /usr/share/zoneinfo/* "$run/zoneinfo/"
ln -sfn /usr/share/zoneinfo/Australia/Melbourne "$run/zoneinfo/AUS Eastern Standard Time"
export TZDIR="$run/zoneinfo"

port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/TdsStandin/bin/TdsStandin.dll "$port" "$run/data" > "$run/tds-standin.log" 2>&1 &
standin=$!
trap 'kill $standin 2>/dev/null' EXIT
for i in $(seq 300); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done

cs="Data Source=127.0.0.1,$port;User ID=sa;Password=sa;Encrypt=false;ConnectRetryCount=0"
for p in tests/*/; do
  cat > "$p/connectionStrings.config" <<XML
<?xml version="1.0" encoding="utf-8"?>
<connectionStrings>
  <add name="PSUsers" connectionString="$cs;Initial Catalog=PSUsers" providerName="System.Data.SqlClient" />
  <add name="client" connectionString="$cs;Initial Catalog=ClientDb" providerName="System.Data.SqlClient" />
</connectionStrings>
XML
  cat > "$p/mailSettings.config" <<XML
<smtp deliveryMethod="SpecifiedPickupDirectory"><specifiedPickupDirectory pickupDirectoryLocation="$run/mail" /></smtp>
XML
done
export VALSAVEX_MAIL_DIR="$run/mail" TDS_PORT="$port"

passed=0; failed=0
for p in tests/*/*.Tests.csproj; do
  dotnet test "$p" -nologo --logger "console;verbosity=normal" 2>&1 | tee "$run/$(basename "$p").log"
  log=$run/$(basename "$p").log
  grep -q '^Total tests:' "$log" || { echo "no result for $p"; failed=$((failed + 1)); continue; }
  p_n=$(sed -nE 's/^ +Passed: *([0-9]+)$/\1/p' "$log" | tail -1); f_n=$(sed -nE 's/^ +Failed: *([0-9]+)$/\1/p' "$log" | tail -1)
  passed=$((passed + ${p_n:-0})); failed=$((failed + ${f_n:-0}))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
