#!/usr/bin/env bash
# Builds the KDS Setting page and runs it on its own MariaDB, fastcgi-mono-server4 and nginx, all on 127.0.0.1.
#   ./run.sh test    builds, runs the tests against a new database, then stops the servers
#   ./run.sh start   serves the page with the sample data until Ctrl-C
set -euo pipefail
cd "$(dirname "$0")"
top=$PWD
mode=${1:-}
case "$mode" in
  start) web=8080; fcgi=9000; dbport=3307 ;;
  test) web=18080; fcgi=19000; dbport=13307 ;;
  *) echo "usage: $0 test|start"; exit 2 ;;
esac

need=""
for p in mono-fastcgi-server4 mono-devel nginx-light mariadb-server; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need
fi

site=$top/src/Web_Customize_AC_torririo
dotnet build src/MyLibrary/MyLibrary.csproj -o "$site/bin" -nologo -v q

run=$top/.run/$mode
rm -rf "$run"
mkdir -p "$run/tmp"
if [ "$mode" = test ]; then
  # The tests' own copy of the site, whose connection string names the tests' database port.
  cp -r "$site" "$run/site"
  site=$run/site
  sed -i "s/Port=3307;/Port=$dbport;/" "$site/Web.config"
fi

pids=""
stop() {
  [ -z "$pids" ] || kill $pids 2>/dev/null || true
  wait 2>/dev/null || true
}
trap stop EXIT
trap 'exit 130' INT TERM

asroot=""
[ "$(id -u)" != 0 ] || asroot=--user=root
mariadb-install-db --no-defaults --datadir="$run/db" $asroot --auth-root-authentication-method=socket --skip-test-db >"$run/mariadb-install.log" 2>&1
mariadbd --no-defaults --datadir="$run/db" --socket="$run/db.sock" --port=$dbport --bind-address=127.0.0.1 $asroot --log-error="$run/mariadb.log" &
pids="$pids $!"
sql() { mariadb --no-defaults --socket="$run/db.sock" -uroot "$@"; }
for i in $(seq 60); do sql -e 'SELECT 1' >/dev/null 2>&1 && break; sleep 0.5; done
sql -e "CREATE DATABASE pos CHARACTER SET utf8mb4; CREATE USER pos@'127.0.0.1' IDENTIFIED BY 'pos'; GRANT ALL ON pos.* TO pos@'127.0.0.1';"
cat db/schema.sql db/sample.sql | sql pos

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi >"$run/fastcgi.log" 2>&1 &
pids="$pids $!"

cat >"$run/nginx.conf" <<EOF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
daemon off;
events {}
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/tmp/body;
  fastcgi_temp_path $run/tmp/fastcgi;
  proxy_temp_path $run/tmp/proxy;
  uwsgi_temp_path $run/tmp/uwsgi;
  scgi_temp_path $run/tmp/scgi;
  server {
    listen 127.0.0.1:$web;
    location / {
      root $site;
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
EOF
nginx -e "$run/nginx-error.log" -c "$run/nginx.conf" &
pids="$pids $!"

url=http://127.0.0.1:$web/Preferences/settingKDS.aspx
# The first request compiles the page.
for i in $(seq 120); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' "$url")" = 200 ] && break
  sleep 1
done

if [ "$mode" = test ]; then
  KDS_URL=$url KDS_DB_PORT=$dbport dotnet test tests/KdsSetting.Tests --nologo
else
  echo "KDS Setting: $url (Ctrl-C stops it)"
  wait
fi
