#!/bin/bash
# Prepares this machine for the site and client activation (MakeClientTask -> ConfigureClient.exe);
# called by start.sh once the SQL Server stand-in listens:
#   - the central database PSUsers (DbSetup, when missing);
#   - the folders and files ConfigureClient's settings name (start.sh writes the settings):
#     RUN/sqlbackup (BLANK_DB_CREATE_BAK_LOCATION), RUN/sqltemp (the servers' temp folder),
#     RUN/clients with blank.zip (NETWORK_DIRECTORY: each client gets a copy of its folder);
#   - the site's connectionStrings.config, appSettings.run.config and mailSettings.config linked beside
#     ConfigureClient.exe (its App.config reads them);
#   - the blank template database behind the Blank_DB_* connection strings (catalog ValsaVexBlank);
#   - this run's address and folders in the central database's server rows (seed-central.sql), and
#     in the rows of clients set up on an earlier run.
# usage: prepare-run.sh RUN SITE SQL_PORT WEB_PORT
set -euo pipefail
run=$1 site=$2 sql_port=$3 web_port=$4
here=$(cd "$(dirname "$0")" && pwd)
src=$here/../src
mkdir -p "$run/sqlbackup" "$run/sqltemp" "$run/clients"

if [ ! -f "$run/clients/blank.zip" ]; then
    python3 - "$run/clients/blank.zip" <<'PY'
import sys, zipfile
with zipfile.ZipFile(sys.argv[1], "w") as z:
    for folder in ("blank/", "blank/Uploads/", "blank/Reports/"):
        z.writestr(folder, "")
PY
fi

for f in connectionStrings.config appSettings.run.config mailSettings.config; do
    ln -sfn "$site/$f" "$here/bin/$f"
done

cs="Data Source=127.0.0.1,$sql_port;User ID=sa;Password=sa;Encrypt=false;ConnectRetryCount=0"
# (DbSetup leaves a database that exists as it is)
mono "$here/../DbSetup/bin/DbSetup.exe" "$cs;Initial Catalog=PSUsers" $(ls "$src/Db/Schema/"*.sql | sort)
mono "$here/../DbSetup/bin/DbSetup.exe" "$cs;Initial Catalog=ValsaVexBlank" $(ls "$src/Db/Schema/"*.sql | grep -v '/seed-' | sort)

csharp -r:System.Data -e "
using (var c = new System.Data.SqlClient.SqlConnection(\"$cs;Initial Catalog=PSUsers\")) {
    c.Open();
    var k = c.CreateCommand();
    k.CommandText = \"UPDATE dbo.ServerDetails SET SqlDataSource = @ds, ServerTempFolder = @temp, ServerDBFolder = @data WHERE IsDBServer = 1 AND ServerFileIP = '127.0.0.1'; \"
                  + \"UPDATE dbo.ServerDetails SET ServerIP = @web, ApiBaseUri = @web WHERE IsDBServer = 0 AND ServerFileIP = '127.0.0.1'; \"
                  + \"UPDATE dbo.WebUsers SET DBId = @ds, RemoteIP = @ds WHERE DBId LIKE '127.0.0.1,%'; \"
                  + \"UPDATE dbo.WebUsers SET ServAdd = @web WHERE ServAdd LIKE 'http://127.0.0.1:%'\";
    k.Parameters.AddWithValue(\"@ds\", \"127.0.0.1,$sql_port\");
    k.Parameters.AddWithValue(\"@temp\", \"$run/sqltemp\");
    k.Parameters.AddWithValue(\"@data\", \"$run/data\");
    k.Parameters.AddWithValue(\"@web\", \"http://127.0.0.1:$web_port/\");
    k.ExecuteNonQuery();
}"
