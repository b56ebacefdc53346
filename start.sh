#!/usr/bin/env bash
# 构建并启动 oDoct：PostgreSQL、SQL Server 替身（stubs/SqlServer）、Mono 的 ASP.NET（FastCGI）与 nginx。
#   bash start.sh          数据库为空时载入 db/
#   bash start.sh fresh    重建数据库后载入 db/（测试用）
# 设置：ODOCT_PORT（网站，8080）、ODOCT_TDS_PORT（SQL Server 替身，1433，须与 web/Web.config 一致）、ODOCT_FASTCGI_PORT（9000）、
#       ODOCT_DB（PostgreSQL 中的数据库名，his）
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
PORT=${ODOCT_PORT:-8080}
export ODOCT_TDS_PORT=${ODOCT_TDS_PORT:-1433}
FASTCGI_PORT=${ODOCT_FASTCGI_PORT:-9000}
DB=${ODOCT_DB:-his}
export ODOCT_PG="Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=$DB"
RUN=$ROOT/.run
mkdir -p "$RUN"

dotnet build oDoct.slnx -c Release -nologo -v q

# 停掉上次启动的进程
for f in "$RUN"/*.pid; do
  [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null || true
  rm -f "$f"
done
sleep 1

# PostgreSQL
read -r PGVER PGCLUSTER _ < <(pg_lsclusters -h | head -1)
pg_ctlcluster "$PGVER" "$PGCLUSTER" start 2>/dev/null || true
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null
if [ "${1:-}" = fresh ]; then su postgres -c "dropdb --if-exists $DB"; fi
if ! su postgres -c "psql -tAc \"select 1 from pg_database where datname='$DB'\"" | grep -q 1; then
  su postgres -c "createdb $DB"
fi
TDS="dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll"
if [ -z "$(su postgres -c "psql -d $DB -tAc \"select to_regclass('g_b_hospital')\"")" ]; then
  $TDS --load db/schema.sql db/data.sql
fi

# SQL Server 替身
nohup $TDS > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"

# Mono ASP.NET（FastCGI）
nohup fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" > "$RUN/mono.log" 2>&1 &
echo $! > "$RUN/mono.pid"

# nginx
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
    access_log off;
    client_body_temp_path $RUN/nginx-body;
    fastcgi_temp_path $RUN/nginx-fastcgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/web;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"

# 等待网站可用
for _ in $(seq 120); do
  curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Login.aspx" | grep -q 200 && { echo "oDoct: http://127.0.0.1:$PORT/Login.aspx"; exit 0; }
  sleep 1
done
echo "oDoct did not start; see $RUN/*.log" >&2
exit 1
