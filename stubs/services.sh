#!/usr/bin/env bash
# Starts what AutoUpdate2 needs around it on this machine, each on 127.0.0.1 and only when its port is free:
# the SQL Server stand-in (databases created and seeded when new), the FTP update mirror (vsftpd) and
# mirror 3 (s3rver), both holding the update files of tests/mirror, and the mail server on port 587
# (stubs/mail), which keeps the messages it receives in $AU2_STATE/mail. Source it after building; it exports
# PATH (sqlcmd, powershell) and the AWS settings the S3 downloader reads.
# Settings: AU2_STATE (folder for data, logs and Mono's registry), AU2_SQL_PORT, AU2_FTP_PORT, AU2_S3_PORT.
root=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
: "${AU2_STATE:=/tmp/autoupdate2}" "${AU2_SQL_PORT:=14333}" "${AU2_FTP_PORT:=2121}" "${AU2_S3_PORT:=4568}"
export AU2_STATE AU2_SQL_PORT AU2_FTP_PORT AU2_S3_PORT
export AWS_ACCESS_KEY_ID=S3RVER AWS_SECRET_ACCESS_KEY=S3RVER AWS_REGION=us-east-1
export AWS_ENDPOINT_URL_S3="http://127.0.0.1:$AU2_S3_PORT"
mkdir -p "$AU2_STATE/bin"
export PATH="$AU2_STATE/bin:$PATH"
# Mono's registry (HKLM: services and PowerShell) is kept with the state, apart from other runs.
export MONO_REGISTRY_PATH="$AU2_STATE/registry"

port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

bash "$root/stubs/setup-host.sh" "$AU2_STATE/bin" >&2

if ! port_open "$AU2_SQL_PORT"; then
    mkdir -p "$AU2_STATE/sql"
    nohup dotnet "$root/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" "$AU2_SQL_PORT" "$AU2_STATE/sql" \
        >"$AU2_STATE/sql.log" 2>&1 &
    for i in $(seq 100); do port_open "$AU2_SQL_PORT" && break; sleep 0.1; done
fi
for db in NPOS NPOSWeb; do
    if [ ! -f "$AU2_STATE/sql/$db.created" ]; then
        for script in "$root/src/SQL/$db.sql" "$root/stubs/pos/seed-$db.sql"; do
            SQLCMDPASSWORD=pos sqlcmd -S "127.0.0.1,$AU2_SQL_PORT" -U sa -d "$db" -i "$script" -b >"$AU2_STATE/sql-setup.log" 2>&1 \
                || { cat "$AU2_STATE/sql-setup.log" >&2; return 1 2>/dev/null || exit 1; }
        done
        touch "$AU2_STATE/sql/$db.created"
    fi
done

if ! port_open "$AU2_FTP_PORT"; then
    rm -rf "$AU2_STATE/ftproot"
    cp -r "$root/tests/mirror" "$AU2_STATE/ftproot"
    for dir in "$AU2_STATE"/ftproot/Updates/SWUpdates/*/; do
        (cd "$dir" && python3 -m zipfile -c "../$(basename "$dir").zip" * && cd .. && rm -rf "$dir")
    done
    bash "$root/tests/ftp/start.sh" "$AU2_STATE/ftproot" "$AU2_FTP_PORT" $((AU2_FTP_PORT + 1)) $((AU2_FTP_PORT + 9)) >/dev/null
fi

if ! port_open "$AU2_S3_PORT"; then
    bash "$root/tests/s3/start.sh" "$AU2_STATE/s3" "$AU2_S3_PORT" >/dev/null
    (cd "$AU2_STATE/ftproot" && find Updates -type f) > "$AU2_STATE/s3-keys.txt"
    csharp -r:"$root/src/bin/Release/AutoUpdate2.exe" -e '
        var s3 = AutoUpdate2.DownloadFactory.GetDownloader(AutoUpdate2.DownloaderBase.DownloadSource.Mirror3);
        foreach (var key in System.IO.File.ReadAllLines("'"$AU2_STATE"'/s3-keys.txt"))
            s3.Upload(key, System.IO.Path.Combine("'"$AU2_STATE"'/ftproot", key));' >&2
fi

if ! port_open 587; then
    nohup /usr/bin/python3 "$root/stubs/mail/smtp.py" 587 "$HOME/.cache/autoupdate2/smtp/cert.pem" \
        "$HOME/.cache/autoupdate2/smtp/key.pem" "$AU2_STATE/mail" >"$AU2_STATE/mail.log" 2>&1 &
    for i in $(seq 100); do port_open 587 && break; sleep 0.1; done
fi
