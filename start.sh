#!/bin/bash
# Starts the web app (TimesheetAppForm) on http://127.0.0.1:PORT and what it needs:
#   - the SQL Server stand-in (stubs/TdsStandin) on a free loopback port, data in .run/data/;
#   - connectionStrings.config of the site (beside Web.config), pointing PSUsers at that port;
#   - Debian's mono-fastcgi-server4 (on 127.0.0.1:PORT+1000) behind nginx (config in .run/).
# usage: ./start.sh [PORT]      (default 8080; needs mono-complete, mono-fastcgi-server4, nginx)
# Runs in the foreground; Ctrl-C or kill stops everything it started.
set -euo pipefail

root=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
fcgi_port=$((port + 1000))
site=$root/TimesheetAppForm/src/TimesheetAppForm
run=$root/.run
standin=$root/stubs/TdsStandin
mkdir -p "$run" "$run/data"

pids=()
stop_all() {
    trap - EXIT INT TERM
    local i
    for ((i = ${#pids[@]} - 1; i >= 0; i--)); do
        kill "${pids[i]}" 2>/dev/null || true
    done
    wait 2>/dev/null || true
}
trap stop_all EXIT
trap 'exit 130' INT TERM

wait_for_port() { # port seconds what
    local i
    for ((i = 0; i < $2 * 10; i++)); do
        if (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; then return 0; fi
        sleep 0.1
    done
    echo "start.sh: $3 did not open 127.0.0.1:$1" >&2
    return 1
}

free_port() {
    python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'
}

# build needed: the file $1 is missing or older than a source (.cs, .csproj, .props) under $2...
stale() {
    local out=$1; shift
    [ ! -f "$out" ] || [ -n "$(find "$@" \( -name bin -o -name obj \) -prune -o -type f \
        \( -name '*.cs' -o -name '*.csproj' -o -name '*.props' \) -newer "$out" -print -quit)" ]
}

for tool in mono fastcgi-mono-server4 nginx; do
    command -v "$tool" >/dev/null || { echo "start.sh: $tool missing (apt-get install mono-complete mono-fastcgi-server4 nginx)" >&2; exit 1; }
done

# --- build the web app (and the library it references) if needed
if stale "$site/bin/TimesheetAppForm.dll" "$site" "$root/TimesheetAppForm/src/Resources" "$root/ValsaVex/src" "$root/AspNetMvc.props"; then
    dotnet build "$site/TimesheetAppForm.csproj" -nologo -v:q
fi
# the console program client activation starts (ConfigureClient), and DbSetup for the blank template
for p in ConfigureClient DbSetup; do
    if stale "$root/ValsaVex/$p/bin/$p.exe" "$root/ValsaVex/$p" "$root/ValsaVex/src"; then
        dotnet build "$root/ValsaVex/$p/$p.csproj" -nologo -v:q
    fi
done

# --- patched System.Transactions for Mono (see stubs/patch-system-transactions.sh)
if [ -x "$root/stubs/patch-system-transactions.sh" ]; then
    "$root/stubs/patch-system-transactions.sh" "$run/gac"
    export MONO_GAC_PREFIX="$run/gac${MONO_GAC_PREFIX:+:$MONO_GAC_PREFIX}"
fi

# The Windows time-zone id the code names (TimezoneService: "AUS Eastern Standard Time") added to a copy
# of this machine's tz database; Mono reads the zones from TZDIR.
mkdir -p "$run/zoneinfo"; ln -sfn /usr/share/zoneinfo/* "$run/zoneinfo/"
ln -sfn /usr/share/zoneinfo/Australia/Melbourne "$run/zoneinfo/AUS Eastern Standard Time"
export TZDIR="$run/zoneinfo"

# --- SQL Server stand-in
sql_port=$(free_port)
if [ -d "$standin" ]; then
    if stale "$standin/bin/TdsStandin.dll" "$standin"; then
        dotnet build "$standin" -nologo -v:q
    fi
    dotnet "$standin/bin/TdsStandin.dll" "$sql_port" "$run/data" > "$run/tds-standin.log" 2>&1 &
    pids+=($!)
    wait_for_port "$sql_port" 30 "the SQL Server stand-in (log: $run/tds-standin.log)"
    sql_note="SQL Server stand-in on 127.0.0.1:$sql_port"
else
    sql_note="no SQL Server stand-in: $standin not found"
fi

# --- connection strings of the site (Web.config: configSource="connectionStrings.config")
# The companies' entries client activation appended (CONFIG_FILEPATH) are kept, on this run's port, while
# their databases are (.run/data).
companies=$([ -f "$run/data/PSUsers.db" ] && grep -s '<add name=' "$site/connectionStrings.config" | grep -v -E 'name="(PSUsers|Blank_DB_[A-Za-z_]+)"' \
    | sed -E "s/127\.0\.0\.1,[0-9]+/127.0.0.1,$sql_port/" || true)
blank="Data Source=127.0.0.1,$sql_port;Initial Catalog=ValsaVexBlank;User ID=sa;Password=sa;Encrypt=false;ConnectRetryCount=0"
cat > "$site/connectionStrings.config" <<EOF
<?xml version="1.0" encoding="utf-8"?>
<!-- Written by start.sh: the SQL Server stand-in on this machine. -->
<connectionStrings>
  <add name="PSUsers" connectionString="Data Source=127.0.0.1,$sql_port;Initial Catalog=PSUsers;User ID=sa;Password=sa;Encrypt=false;ConnectRetryCount=0" providerName="System.Data.SqlClient" />
  <!-- the blank template databases client activation copies (ConfigureNewClientDataManager) -->
  <add name="Blank_DB_PSO" connectionString="$blank" providerName="System.Data.SqlClient" />
  <add name="Blank_DB_HOS" connectionString="$blank" providerName="System.Data.SqlClient" />
  <add name="Blank_DB_NET" connectionString="$blank" providerName="System.Data.SqlClient" />
  <add name="Blank_DB_TIMESHEET" connectionString="$blank" providerName="System.Data.SqlClient" />
  <add name="Blank_DB_IOS_SALESAPP" connectionString="$blank" providerName="System.Data.SqlClient" />
$companies
</connectionStrings>
EOF

# --- mail: the SMTP stand-in (stubs/SmtpCatcher) on a free loopback port; every message lands in .run/mail/
smtp_port=$(free_port)
python3 "$root/stubs/SmtpCatcher/smtp_catcher.py" "$smtp_port" "$run/mail" > "$run/smtp.log" 2>&1 &
pids+=($!)
wait_for_port "$smtp_port" 10 "the SMTP stand-in (log: $run/smtp.log)"
cat > "$site/mailSettings.config" <<EOF
<?xml version="1.0" encoding="utf-8"?>
<!-- Written by start.sh: the SMTP stand-in on this machine (the ExchangeServer setting names 127.0.0.1). -->
<smtp deliveryMethod="Network"><network host="127.0.0.1" port="$smtp_port" /></smtp>
EOF
# --- the Dynu DNS API stand-in (stubs/DynuApi): keeps the records it is sent in .run/dynu-records.json
dynu_port=$(free_port)
python3 "$root/stubs/DynuApi/dynu_api.py" "$dynu_port" "$run/dynu-records.json" > "$run/dynu.log" 2>&1 &
pids+=($!)
wait_for_port "$dynu_port" 10 "the Dynu API stand-in (log: $run/dynu.log)"
# settings that carry this site's address (Web.config: <appSettings file="appSettings.run.config">)
cat > "$site/appSettings.run.config" <<EOF
<?xml version="1.0" encoding="utf-8"?>
<!-- Written by start.sh. -->
<appSettings>
  <add key="ios.application.resetpasswordlink" value="http://127.0.0.1:$port/UserManagement/UserRequestForPasswordChange?requestToken={0}" />
  <!-- client activation: the task (TaskScheduler stand-in) starts ConfigureClient.exe as this user;
       ConfigureClient.exe reads this file too (ValsaVex/ConfigureClient/prepare-run.sh) -->
  <add key="ValsaVex.ClientCreation.ApplicationPath" value="$root/ValsaVex/ConfigureClient/bin/ConfigureClient.exe" />
  <add key="ValsaVex.ClientCreation.UserName" value="$(id -un)" />
  <add key="ValsaVex.ClientCreation.UserPassword" value="not-used-by-the-stand-in" />
  <add key="BLANK_DB_CREATE_BAK_LOCATION" value="$run/sqlbackup" />
  <add key="NETWORK_DIRECTORY" value="$run/clients" />
  <add key="CONFIG_FILEPATH" value="$site/connectionStrings.config" />
  <add key="BATCH_FILEPATH" value="$root/ValsaVex/ConfigureClient/push-config.sh" />
  <!-- the Dynu DNS API stand-in (stubs/DynuApi) -->
  <add key="DynuBaseUrl" value="http://127.0.0.1:$dynu_port/" />
  <add key="DynuUpdateUrl" value="http://127.0.0.1:$dynu_port/nic/update" />
  <add key="DynuClientId" value="valsavex-local" />
  <add key="DynuClientSecret" value="local-secret" />
  <add key="DynuAccountId" value="1" />
  <add key="DynuUserId" value="valsavex" />
  <add key="DynuPassword_MD5" value="5f4dcc3b5aa765d61d8327deb882cf99" />
  <add key="DynuDomainName" value="valsavex.localhost" />
</appSettings>
EOF

# --- the databases (PSUsers and the blank client template, by DbSetup, when missing), the folders of
#     client activation and this run's server rows
"$root/ValsaVex/ConfigureClient/prepare-run.sh" "$run" "$site" "$sql_port" "$port" > "$run/prepare-run.log" 2>&1 \
    || echo "start.sh: preparing client activation failed, account activation will not work (log: $run/prepare-run.log)" >&2

# --- nginx in front of fastcgi-mono-server4; bin/, obj/ and App_* answer 404
cat > "$run/nginx.conf" <<EOF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/client_body;
    proxy_temp_path $run/proxy;
    fastcgi_temp_path $run/fastcgi;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location ~* ^/(bin|obj|App_Data|App_Code|App_GlobalResources|App_LocalResources|App_Browsers|App_WebReferences|Properties)(/|\$) {
            return 404;
        }
        location / {
            fastcgi_pass 127.0.0.1:$fcgi_port;
            fastcgi_param QUERY_STRING \$query_string;
            fastcgi_param REQUEST_METHOD \$request_method;
            fastcgi_param CONTENT_TYPE \$content_type;
            fastcgi_param CONTENT_LENGTH \$content_length;
            fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
            fastcgi_param REQUEST_URI \$request_uri;
            fastcgi_param DOCUMENT_URI \$document_uri;
            fastcgi_param DOCUMENT_ROOT \$document_root;
            fastcgi_param SERVER_PROTOCOL \$server_protocol;
            fastcgi_param REQUEST_SCHEME \$scheme;
            fastcgi_param HTTPS \$https if_not_empty;
            fastcgi_param GATEWAY_INTERFACE CGI/1.1;
            fastcgi_param SERVER_SOFTWARE nginx/\$nginx_version;
            fastcgi_param REMOTE_ADDR \$remote_addr;
            fastcgi_param REMOTE_PORT \$remote_port;
            fastcgi_param SERVER_ADDR \$server_addr;
            fastcgi_param SERVER_PORT \$server_port;
            fastcgi_param SERVER_NAME \$host;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
EOF

fastcgi-mono-server4 "/applications=/:$site" "/socket=tcp:127.0.0.1:$fcgi_port" \
    /printlog=true /loglevels=Standard > "$run/fastcgi.log" 2>&1 &
pids+=($!)
wait_for_port "$fcgi_port" 30 "fastcgi-mono-server4 (log: $run/fastcgi.log)"

nginx -p "$run" -c "$run/nginx.conf" -e "$run/nginx-error.log" -g 'daemon off;' &
pids+=($!)
wait_for_port "$port" 10 "nginx (log: $run/nginx-error.log)"

echo "start.sh: serving http://127.0.0.1:$port/ ($sql_note); Ctrl-C stops"
wait -n
echo "start.sh: a process ended, stopping" >&2
