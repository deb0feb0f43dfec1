#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080/: installs what it needs, builds it, starts PostgreSQL
# (creating and loading the database of Web.config when it is new) and the stand-in SQL Server, and
# serves src/ with fastcgi-mono-server4 behind nginx. "./start.sh stop" stops the site and the
# stand-in.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run=$root/.run

stop() {
    if [ -f "$run/nginx.pid" ]; then nginx -c "$run/nginx.conf" -s stop 2>/dev/null || true; fi
    for pid in fastcgi sqlserver; do
        if [ -f "$run/$pid.pid" ]; then kill "$(cat "$run/$pid.pid")" 2>/dev/null || true; fi
    done
    rm -f "$run/nginx.pid" "$run/fastcgi.pid" "$run/sqlserver.pid"
}

if [ "${1:-}" = stop ]; then stop; exit 0; fi

packages="curl mono-devel mono-csharp-shell mono-fastcgi-server4 nginx-light postgresql"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update -qq
    apt-get install -y -qq $packages >/dev/null
fi

dotnet build "$root/src/PelviNix.csproj" -nologo -v q
dotnet build "$root/stubs/SqlServer/SqlServer.csproj" -nologo -v q -o "$run/sqlserver"
mkdir -p "$run" "$root/src/Logs"
stop

# PostgreSQL, with the role and database that Web.config names.
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$root/src/Web.config"; }
decrypt() { csharp -r:"$root/src/bin/PelviNix.dll" -e "print(PelviNix.Layers.SiteCode.Cryptography.Decrypt(\"$1\"))"; }
read -r version cluster pgport _ < <(pg_lsclusters -h | head -n 1)
pg_ctlcluster "$version" "$cluster" start >/dev/null 2>&1 || true
database=$(setting DBName)
user=$(setting DBUser)
password=$(decrypt "$(setting DBPassword)")
psql_admin() { runuser -u postgres -- psql -p "$pgport" -v ON_ERROR_STOP=1 -qtA "$@"; }
if [ -z "$(psql_admin -v name="$user" <<< "SELECT 1 FROM pg_roles WHERE rolname = :'name';")" ]; then
    psql_admin -v name="$user" -v password="$password" <<< "CREATE ROLE :\"name\" LOGIN PASSWORD :'password';"
fi
if [ -z "$(psql_admin -v name="$database" <<< "SELECT 1 FROM pg_database WHERE datname = :'name';")" ]; then
    psql_admin -v name="$database" -v owner="$user" <<< "CREATE DATABASE :\"name\" OWNER :\"owner\";"
    if ! cat "$root/db/schema.sql" "$root/db/seed.sql" | PGPASSWORD=$password psql -h 127.0.0.1 -p "$pgport" -U "$user" -d "$database" \
            -v ON_ERROR_STOP=1 -q --single-transaction; then
        psql_admin -v name="$database" <<< "DROP DATABASE :\"name\";"
        exit 1
    fi
fi

# The stand-in SQL Server on the port of the DataSource setting.
sqlport=$(setting DataSource | sed -n 's/.*,//p')
setsid dotnet "$run/sqlserver/SqlServer.dll" --port "${sqlport:-1433}" --postgres "Host=127.0.0.1;Port=$pgport" > "$run/sqlserver.log" 2>&1 < /dev/null &
echo $! > "$run/sqlserver.pid"
for _ in $(seq 30); do
    if (exec 3<> "/dev/tcp/127.0.0.1/${sqlport:-1433}") 2>/dev/null; then break; fi
    sleep 1
done

cat > "$run/nginx.conf" <<CONF
daemon on;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run;
    fastcgi_temp_path $run;
    server {
        listen 127.0.0.1:8080;
        root $root/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF

setsid fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"

for _ in $(seq 60); do
    if curl -s -o /dev/null -f http://127.0.0.1:8080/Default.aspx; then
        echo "The site answers on http://127.0.0.1:8080/"
        exit 0
    fi
    sleep 1
done
echo "The site did not answer; see $run/fastcgi.log" >&2
exit 1
