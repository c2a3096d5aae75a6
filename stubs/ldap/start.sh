#!/bin/sh
# Stand-in for Active Directory: starts slapd on ldap://127.0.0.1:10389/ (base
# dc=example,dc=com, data recreated from seed.ldif) and the bind-name relay
# (relay.py) on ldap://127.0.0.1:10388/, both in the background, and waits until
# they answer. Does nothing when they already answer.
# Usage: stubs/ldap/start.sh [start|stop|restart]
# Config, data, pid files and the relay log go to <repo>/run/ldap.
set -eu
HERE=$(cd "$(dirname "$0")" && pwd)
RUN=$(cd "$HERE/../.." && pwd)/run/ldap
export LDAPNOINIT=1

answering() {   # a logon-name bind through the relay exercises both
    ldapwhoami -x -o nettimeout=2 -H ldap://127.0.0.1:10388/ -D taro -w taro123 >/dev/null 2>&1
}

stop() {        # only the processes named by our own pid files
    for p in relay slapd; do
        f=$RUN/$p.pid
        [ -f "$f" ] || continue
        pid=$(cat "$f")
        if grep -q "$p" "/proc/$pid/cmdline" 2>/dev/null; then
            kill "$pid" 2>/dev/null || true
            i=0
            while kill -0 "$pid" 2>/dev/null && [ $i -lt 50 ]; do sleep 0.1; i=$((i + 1)); done
            kill -9 "$pid" 2>/dev/null || true
        fi
        rm -f "$f"
    done
}

case "${1:-start}" in
    start) answering && exit 0 ;;
    stop) stop; exit 0 ;;
    restart) ;;
    *) echo "usage: $0 [start|stop|restart]" >&2; exit 2 ;;
esac

stop
mkdir -p "$RUN"
rm -rf "$RUN/data" && mkdir "$RUN/data"
sed -e "s|@HERE@|$HERE|g" -e "s|@RUN@|$RUN|g" "$HERE/slapd.conf" >"$RUN/slapd.conf"
slapadd -q -f "$RUN/slapd.conf" -l "$HERE/seed.ldif"
slapd -f "$RUN/slapd.conf" -h ldap://127.0.0.1:10389/
setsid python3 "$HERE/relay.py" >"$RUN/relay.log" 2>&1 </dev/null &
echo $! >"$RUN/relay.pid"

i=0
until answering; do
    i=$((i + 1))
    if [ $i -gt 150 ]; then
        echo "$0: the LDAP stand-in did not answer within 15 s; see $RUN" >&2
        exit 1
    fi
    sleep 0.1
done
echo "LDAP stand-in up: slapd 127.0.0.1:10389, relay 127.0.0.1:10388"
