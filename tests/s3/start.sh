#!/bin/bash
# Starts s3rver in the background as the S3 update mirror (mirror 3) for the tests and prints its pid.
# Usage: tests/s3/start.sh DATA_DIR [PORT=4568]
# Bucket tordarix-pos-updates is created at start; clients use AWS_ACCESS_KEY_ID=S3RVER,
# AWS_SECRET_ACCESS_KEY=S3RVER, AWS_ENDPOINT_URL_S3=http://127.0.0.1:PORT. Log: DATA_DIR/../s3rver-PORT.log
set -e
dir=$(realpath -m "${1:?usage: start.sh DATA_DIR [PORT]}")
port=${2:-4568}
here=$(dirname "$(realpath "$0")")
log="$(dirname "$dir")/s3rver-$port.log"

[ -x "$here/node_modules/.bin/s3rver" ] || (cd "$here" && npm ci --no-audit --no-fund >&2)
mkdir -p "$dir"

"$here/node_modules/.bin/s3rver" --directory "$dir" --address 127.0.0.1 --port "$port" \
    --configure-bucket tordarix-pos-updates >>"$log" 2>&1 &
pid=$!

i=0
until (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null; do
    i=$((i + 1))
    if [ $i -gt 100 ] || ! kill -0 $pid 2>/dev/null; then
        echo "s3rver did not start on port $port, see $log" >&2
        exit 1
    fi
    sleep 0.1
done
echo $pid
