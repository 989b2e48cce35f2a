#!/usr/bin/env bash
# Starts the stand-in for the PartsPortal servers (server.py) on this machine, as root:
# maps the host names the client uses to 127.0.0.1, makes and trusts a local CA and a
# certificate for those names, then starts HTTP (80), HTTPS (443) and FTP (21) in the
# background and waits until they answer. Running it again while the stand-in runs does nothing.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data="$here/data"
hosts="www.partsportal.example www.parts-library.example www.vendor.example vendor.example parts-library.example"
mkdir -p "$data"

if [ -f "$data/server.pid" ] && kill -0 "$(cat "$data/server.pid")" 2>/dev/null; then
    echo "stand-in server already running (pid $(cat "$data/server.pid"))"
    exit 0
fi

for h in $hosts; do
    awk -v h="$h" '$1 == "127.0.0.1" { for (i = 2; i <= NF; i++) if ($i == h) found = 1 } END { exit !found }' /etc/hosts \
        || echo "127.0.0.1 $h" >> /etc/hosts
done

if [ ! -f "$data/server.crt" ]; then
    # A name of its own for each CA, since Mono's store keeps the first CA of a name
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=PartsPortal stand-in CA $(date +%s%N)" \
        -keyout "$data/ca.key" -out "$data/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=www.partsportal.example" \
        -keyout "$data/server.key" -out "$data/server.csr" 2>/dev/null
    san=$(for h in $hosts; do printf 'DNS:%s,' "$h"; done)
    printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' "${san%,}" > "$data/server.ext"
    openssl x509 -req -in "$data/server.csr" -CA "$data/ca.crt" -CAkey "$data/ca.key" -CAcreateserial \
        -days 3650 -extfile "$data/server.ext" -out "$data/server.crt" 2>/dev/null
fi
trusted="/usr/local/share/ca-certificates/partsportal-standin-$(openssl x509 -in "$data/ca.crt" -noout -hash).crt"
if ! cmp -s "$data/ca.crt" "$trusted"; then
    # update-ca-certificates also fills Mono's store through ca-certificates-mono
    cp "$data/ca.crt" "$trusted"
    update-ca-certificates >/dev/null 2>&1
fi

nohup /usr/bin/python3 "$here/server.py" "$data" > "$data/server.log" 2>&1 &
echo $! > "$data/server.pid"

for i in $(seq 1 50); do
    if curl -sf http://www.partsportal.example/partsportal/ping.php >/dev/null 2>&1 \
        && curl -sf https://www.partsportal.example/partsportal/PHP/companies >/dev/null 2>&1 \
        && (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null; then
        echo "stand-in server running (pid $(cat "$data/server.pid"))"
        exit 0
    fi
    sleep 0.2
done
echo "stand-in server did not answer; see $data/server.log" >&2
exit 1
