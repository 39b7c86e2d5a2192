#!/bin/bash
# Builds the library into site/bin and serves the shop site at http://127.0.0.1:$PORT/ (8080) with
# mono-fastcgi-server4 (on $FCGI_PORT, 9000) behind nginx, until stopped.
# The sign-in stand-in stubs/openid is served at /openid; EXTRA_APPS adds applications to the same
# server, as vpath:folder[,vpath:folder...].
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
RUN=$PWD/.run/$PORT
dotnet build src -c Release -o site/bin -nologo -v q
mkdir -p "$RUN/tmp"
sed -e "s/HTTP_PORT/$PORT/; s/FCGI_PORT/$FCGI_PORT/; s|SITE_DIR|$PWD/site|" conf/nginx.conf > "$RUN/nginx.conf"
nginx -p "$RUN" -c nginx.conf &
trap 'kill $! 2>/dev/null' EXIT
fastcgi-mono-server4 "/applications=/:$PWD/site,/openid:$PWD/stubs/openid${EXTRA_APPS:+,$EXTRA_APPS}" "/socket=tcp:127.0.0.1:$FCGI_PORT"
