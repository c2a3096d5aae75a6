#!/bin/bash
# Starts the site: the directory stand-in (slapd + bind-name relay), fastcgi-mono-server4 with the
# site built into MobileMail/src/bin, and nginx on http://127.0.0.1:8080/MobileMail/.
# "./start.sh stop" stops them again.
set -e
top=$(cd "$(dirname "$0")" && pwd)
run=$top/run
site=$top/MobileMail/src
mkdir -p "$run"
stop() { [ -f "$run/$1.pid" ] && kill "$(cat "$run/$1.pid")" 2>/dev/null || true; rm -f "$run/$1.pid"; }
if [ "$1" = stop ]; then
    stop nginx; stop fastcgi; bash "$top/stubs/ldap/start.sh" stop; exit 0
fi
bash "$top/stubs/ldap/start.sh"
[ -f "$site/bin/MobileMail.dll" ] || dotnet build "$top/MobileMail/MobileMail.csproj" -v q
stop nginx; stop fastcgi
export MONO_IOMAP=all
setsid nohup fastcgi-mono-server4 /applications=/MobileMail:"$site" /socket=tcp:127.0.0.1:9001 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
sed -e "s#@RUN@#$run#g" -e "s#@SITE@#$top#g" "$top/hosting/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf" -p "$run" -g 'daemon on;'
for i in $(seq 1 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/MobileMail/Error.aspx)" = 200 ] && break
    sleep 1
done
echo "serving http://127.0.0.1:8080/MobileMail/Default.aspx"
