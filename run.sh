#!/bin/bash
# pms：建置，啟動 PostgreSQL (載入 pms.sql)、替代服務、fastcgi-mono-server4 及 nginx。
# bash run.sh       啟動網站 http://127.0.0.1:8088/ (Ctrl-C 停止)
# bash run.sh test  跑全部測試後停止
set -e
cd "$(dirname "$0")"
SITE=$PWD/src/Project/pms
dotnet build pms.slnx
pg_ctlcluster 15 main start || true
trap 'kill $(jobs -p) 2>/dev/null; pg_ctlcluster 15 main stop' EXIT
su postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
DROP DATABASE IF EXISTS pms WITH (FORCE);
DROP ROLE IF EXISTS pms;
CREATE ROLE pms LOGIN PASSWORD 'pms';
CREATE DATABASE pms OWNER pms;
SQL
PGPASSWORD=pms psql -q -h 127.0.0.1 -U pms -d pms -v ON_ERROR_STOP=1 -f src/Project/pms.sql
mkdir -p /tmp/pms-line
: > /tmp/pms-linenotify.log
python3 stubs/cwb.py 8091 &
python3 stubs/linenotify.py 8092 /tmp/pms-linenotify.log &
fastcgi-mono-server4 /applications=/:$SITE /socket=tcp:127.0.0.1:9088 &
nginx -p "$SITE/" -c "$PWD/nginx.conf" -e /tmp/pms-nginx.log &
for i in $(seq 60); do curl -sf -m 120 -o /dev/null http://127.0.0.1:8088/Login.aspx && break; sleep 2; done
if [ "$1" = test ]; then
    dotnet test tests/pms.Tests --no-build
else
    echo "pms: http://127.0.0.1:8088/ (S001 / pms1234)"
    wait
fi
