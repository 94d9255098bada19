#!/usr/bin/env bash
# Starts the stand-ins for what this machine lacks, runs the command given with them, then stops them:
# - the serial device: a socat pty pair, one end linked at $SERIAL_PORT (/dev/ttyUSB7), which Mono
#   lists as a port, the other at $SERIAL_DEVICE (/tmp/serialmonitor-device), where a person or a
#   test writes what the device sends and reads what the program sent;
# - modem-lines.so (from modem-lines.c), preloaded so that Mono can open the pty as a serial port
#   and set any data bits and parity on it;
# - data-received.exe (from data-received.cs), built here for the start command: it runs the program
#   and raises SerialPort.DataReceived, which Mono on Linux never raises;
# - messages-api.py, the Claude Messages API on 127.0.0.1:$API_PORT, with ANTHROPIC_BASE_URL
#   pointed at it and ANTHROPIC_API_KEY set to any key when none is set.
# Usage: stubs/with-standins.sh COMMAND [ARGS...]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
export SERIAL_PORT=${SERIAL_PORT:-/dev/ttyUSB7} SERIAL_DEVICE=${SERIAL_DEVICE:-/tmp/serialmonitor-device}
api_port=${API_PORT:-8765}
export ANTHROPIC_BASE_URL=http://127.0.0.1:$api_port ANTHROPIC_API_KEY=${ANTHROPIC_API_KEY:-standin-key}
gcc -shared -fPIC -o "$here/modem-lines.so" "$here/modem-lines.c" -ldl
mcs -r:System.Windows.Forms -out:"$here/data-received.exe" "$here/data-received.cs"
socat pty,raw,echo=0,link="$SERIAL_PORT" pty,raw,echo=0,link="$SERIAL_DEVICE" & socat_pid=$!
python3 "$here/messages-api.py" "$api_port" & api_pid=$!
trap 'kill $socat_pid $api_pid 2>/dev/null' EXIT
until [ -e "$SERIAL_PORT" ] && [ -e "$SERIAL_DEVICE" ] && (exec 3<>/dev/tcp/127.0.0.1/$api_port) 2>/dev/null; do
    kill -0 $socat_pid $api_pid
    sleep 0.2
done
LD_PRELOAD="$here/modem-lines.so" "$@"
