#!/bin/bash
# Starts vsftpd in the background as the FTP update mirror for the tests and prints its pid.
# Usage: tests/ftp/start.sh ROOT_DIR [PORT=2121] [PASV_MIN=2130] [PASV_MAX=2140]
# Login: anonymous (any password); ROOT_DIR is the FTP root (e.g. a copy of tests/mirror): its folders
# (not the root itself) become writable over FTP.
# Needs Debian's vsftpd (apt-get install -y vsftpd); run as root. Log: ROOT_DIR/../vsftpd-PORT.log
set -e
root=$(realpath "${1:?usage: start.sh ROOT_DIR [PORT] [PASV_MIN] [PASV_MAX]}")
port=${2:-2121}
pasvmin=${3:-2130}
pasvmax=${4:-2140}
here=$(dirname "$(realpath "$0")")
log="$(dirname "$root")/vsftpd-$port.log"

id ftp >/dev/null 2>&1 || useradd --system --home-dir /srv/ftp --shell /usr/sbin/nologin ftp
mkdir -p /var/run/vsftpd/empty "$root"
# vsftpd refuses an anonymous root the ftp user can write to: the root stays root's, what is below is ftp's.
chown root:root "$root"
chmod 755 "$root"
find "$root" -mindepth 1 -exec chown ftp {} +

# vsftpd wants its config owned by root.
conf=$(mktemp /tmp/vsftpd-XXXXXX.conf)
cp "$here/vsftpd.conf" "$conf"

/usr/sbin/vsftpd "$conf" -olisten_port="$port" -opasv_min_port="$pasvmin" -opasv_max_port="$pasvmax" \
    -oanon_root="$root" -ovsftpd_log_file="$log" >>"$log" 2>&1 &
pid=$!

i=0
until (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null; do
    i=$((i + 1))
    if [ $i -gt 50 ] || ! kill -0 $pid 2>/dev/null; then
        echo "vsftpd did not start on port $port, see $log" >&2
        exit 1
    fi
    sleep 0.1
done
rm -f "$conf"
echo $pid
