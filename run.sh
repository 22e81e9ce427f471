#!/usr/bin/env bash
# Builds UID02212B, creates its database from schema.sql when missing, and serves it on 127.0.0.1:$PORT until stopped.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
dotnet build src/Ixlelin.csproj -nologo -v q
[ -f web/App_Data/ixlelin.db ] || sqlite3 web/App_Data/ixlelin.db < web/App_Data/schema.sql > /dev/null
run=$(mktemp -d)
sed -e "s#@PORT@#$PORT#; s#@FCGI_PORT@#$FCGI_PORT#; s#@RUN@#$run#g; s#@WEB@#$PWD/web#" web/nginx.conf > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$PWD/web/" /socket=tcp:127.0.0.1:"$FCGI_PORT" &
fcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $fcgi $web 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "Open http://127.0.0.1:$PORT/UID02212B.aspx?ZZLiveBlock=LB-MANAGER&UID02212A.XPN_NET_CODE=N01"
wait
