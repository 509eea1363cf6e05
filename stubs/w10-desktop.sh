#!/usr/bin/env bash
# Stand-in for a W10 Desktop program (Kasa) and its update server. It builds stubs/installer.cs as
# Kasa's installer, serves it on 127.0.0.1 with python3's http.server, writes Kasa's update settings
# where Mono keeps HKCU\Software\Alnenia Software\W10 Desktop\Kasa, then starts the built updater
# as Kasa's menu "Narzędzia -> Aktualizuj program" does, waits for it and stops the server.
#   bash stubs/w10-desktop.sh update     # "W10 Kasa" "" update: Update url / Update plik
#   bash stubs/w10-desktop.sh download   # "W10 Kasa" "" download: Download url / Download plik
#   bash stubs/w10-desktop.sh hand       # no arguments, beside a kasa.exe: the user clicks Pobierz
set -eu
mode=${1:-update}
port=${W10_PORT:-8765}
here=$(cd "$(dirname "$0")" && pwd)
bin=$here/../src/bin/Release/net48
server=$(mktemp -d)
mcs -out:"$server/W10Kasa-setup.exe" "$here/installer.cs"
cp "$server/W10Kasa-setup.exe" "$server/W10Kasa-full.exe"

key="$HOME/.mono/registry/CurrentUser/software/alnenia software/w10 desktop/kasa"
mkdir -p "$key"
cat > "$key/values.xml" <<XML
<values>
<value name="Update url" type="string">http://127.0.0.1:$port</value>
<value name="Update plik" type="string">W10Kasa-setup.exe</value>
<value name="Download url" type="string">http://127.0.0.1:$port</value>
<value name="Download plik" type="string">W10Kasa-full.exe</value>
</values>
XML

python3 -m http.server "$port" --bind 127.0.0.1 --directory "$server" >/dev/null 2>&1 &
pid=$!
trap 'kill $pid; rm -rf "$server"' EXIT
until python3 -c "import socket; socket.create_connection(('127.0.0.1', $port))" 2>/dev/null; do sleep 0.2; done

if [ "$mode" = hand ]; then
    folder=$(mktemp -d)
    cp "$bin"/* "$folder"
    touch "$folder/kasa.exe"
    (cd "$folder" && mono W10Desktop-Update.exe)
    rm -rf "$folder"
else
    mono "$bin/W10Desktop-Update.exe" "W10 Kasa" "" "$mode"
fi
sleep 1
tail -n 1 "${TMPDIR:-/tmp}/w10-installer.log" 2>/dev/null || echo "the installer did not run"
