#!/bin/bash
# Lays out the cloud and update-server stand-in (CloudSim.exe) on the stand-in device:
#   <disk>/stubs/cloud-sim/   the program (CloudSim.exe with Newtonsoft.Json.dll)
#   <disk>/stubs/cloud/       its data: state.json (copied from stubs/cloud-sim/state.json), blobs/
#                             (1.db and 2.db: the seed accounts' uploaded test databases, made from
#                             the app schema), updates/ (test update packages made by make-update.sh:
#                             RENRIDOR_2.1.0 and Old Versions/RENRIDOR_2.0.0), requests.log
#   <disk>/stubs/home/        the scratch HOME: a test certificate for localhost (cert/), trusted for
#                             Mono (cert-sync --user) and given to HttpListener for port 18443 (httpcfg)
# Every account's licence ends here, in kept data too (license_until null, as state.json ships
# them): only a test's own setup, after this, writes one in force.
# Existing data is kept. Mono programs that fetch from https://localhost:18443/ must run with
# HOME=<disk>/stubs/home (or XDG_CONFIG_HOME=<disk>/stubs/home/.config) to trust the certificate.
# Start the stand-in with stubs/cloud-sim/start.sh.
# Usage: stubs/cloud-sim/setup.sh [disk]   (default /FFSDISK; stubs/device/setup.sh calls it)
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
DISK="$(cd "${1:-/FFSDISK}" && pwd)"
PROGDIR="$DISK/stubs/cloud-sim"
DATA="$DISK/stubs/cloud"
SCRATCH="$DISK/stubs/home"
mkdir -p "$PROGDIR" "$DATA/blobs" "$DATA/updates" "$SCRATCH/cert"

EXE="$(ls -t "$HERE"/bin/*/CloudSim.exe 2>/dev/null | head -n 1)"
if [ -z "$EXE" ]; then
    dotnet build -nologo -v q "$HERE/CloudSim.csproj" >&2
    EXE="$HERE/bin/Debug/CloudSim.exe"
fi
cp "$EXE" "$(dirname "$EXE")"/{Newtonsoft.Json.dll,System.Data.SQLite.dll,System.Data.SQLite.dll.config} "$PROGDIR/"

# State and the seed databases (an app database at the admin database's DB-Version with one customer).
[ -f "$DATA/state.json" ] || cp "$HERE/state.json" "$DATA/state.json"
sed -i 's/"license_until": "[^"]*"/"license_until": null/' "$DATA/state.json"
DBVERSION="$(sqlite3 "$DISK/DB/admin.db" "SELECT Value FROM Constants WHERE Name = 'DB-Version'" 2>/dev/null || true)"
seed_db() {
    [ -f "$1" ] && return
    sqlite3 "$1" < "$ROOT/009_RENRIDORCore/src/Data/Sql/app.sql"
    sqlite3 "$1" "INSERT INTO DbInfos (Ident, Value) VALUES ('DB-Version', '${DBVERSION:-18}');
INSERT INTO Systemdaten (Datenbankversion) VALUES (${DBVERSION:-18});
INSERT INTO Kunden (Kunden_Name, Kunden_Nummer, Kunden_cloud_id) VALUES ('$2', '$3', $4);
INSERT INTO Departments (parentId, customerId, Name) VALUES (0, 1, 'Verwaltung');"
}
seed_db "$DATA/blobs/1.db" "Schreinerei Holz" "K-1001" 11
seed_db "$DATA/blobs/2.db" "Bäckerei Sonne" "K-2001" 21

# Test certificate for localhost, made once in the checkout (.device/cert) so that every stand-in
# device has the same one (a Mono process keeps the trust store it read first), trusted under the
# scratch HOME and served by HttpListener on 18443.
CERT="$ROOT/.device/cert"
if [ ! -f "$CERT/key.pvk" ]; then
    mkdir -p "$CERT"
    (
        cd "$CERT"
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
            -addext "subjectAltName=DNS:localhost" -keyout key.pem -out cert.pem 2>/dev/null
        openssl x509 -in cert.pem -outform DER -out cert.cer
        openssl rsa -in key.pem -outform PVK -pvk-none -out key.pvk 2>/dev/null
    )
fi
if [ ! -f "$SCRATCH/cert/cert.pem" ]; then
    cp "$CERT/key.pem" "$CERT/cert.pem" "$CERT/cert.cer" "$CERT/key.pvk" "$SCRATCH/cert/"
    (
        cd "$SCRATCH/cert"
        HOME="$SCRATCH" XDG_CONFIG_HOME="$SCRATCH/.config" cert-sync --quiet --user cert.pem >/dev/null
        HOME="$SCRATCH" XDG_CONFIG_HOME="$SCRATCH/.config" httpcfg -del -port 18443 >/dev/null 2>&1 || true
        HOME="$SCRATCH" XDG_CONFIG_HOME="$SCRATCH/.config" httpcfg -add -port 18443 -pvk key.pvk -cert cert.cer >/dev/null
    )
fi

# The update folder: the current version and one old version, each a zip with its description file.
[ -f "$DATA/updates/RENRIDOR_2.1.0.zip" ] || bash "$HERE/make-update.sh" "$DATA/updates" RENRIDOR_2.1.0 2.1.0 1.2
[ -f "$DATA/updates/Old Versions/RENRIDOR_2.0.0.zip" ] || bash "$HERE/make-update.sh" "$DATA/updates/Old Versions" RENRIDOR_2.0.0 2.0.0 1.1
