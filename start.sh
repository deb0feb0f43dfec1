#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080/: installs what it needs, builds it and serves src/ with
# fastcgi-mono-server4 behind nginx. "./start.sh stop" stops what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run=$root/.run

stop() {
    if [ -f "$run/nginx.pid" ]; then nginx -c "$run/nginx.conf" -s stop 2>/dev/null || true; fi
    if [ -f "$run/fastcgi.pid" ]; then kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true; fi
    rm -f "$run/nginx.pid" "$run/fastcgi.pid"
}

if [ "${1:-}" = stop ]; then stop; exit 0; fi

packages="mono-devel mono-fastcgi-server4 nginx-light"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update -qq
    apt-get install -y -qq $packages >/dev/null
fi

dotnet build "$root/src/PelviNix.csproj" -nologo -v q
mkdir -p "$run" "$root/src/Logs"
stop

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
