#!/usr/bin/env bash
# Stand-in host setup: gives this Linux machine what AutoUpdate2 expects of a Windows POS server.
#   - sqlcmd (stubs/sqlcmd, run by mono) as `sqlcmd` and `SQLCMD`; real PowerShell (NuGet's dotnet tool `PowerShell` 7.6.10)
#     as `powershell` and `POWERSHELL`: wrapper scripts written into <bindir> (put <bindir> on PATH);
#   - Mono's registry (HKLM = /etc/mono/registry): HKLM\SOFTWARE\Microsoft\PowerShell\1 Install=1,
#     ...\1\PowerShellEngine PowerShellVersion=<pwsh version>, and the services TORDARIXPOSScheduler and
#     TordarixPOSLicensingService under HKLM\SYSTEM\CurrentControlSet\Services (Status=4 Running and DisplayName=<name>
#     when first created; Mono stores key names in lower case, so DisplayName keeps the spelling);
#   - the mail stand-in's certificate for smtp.gmail.com, trusted by Mono, and that name pointed at 127.0.0.1 in /etc/hosts.
# Idempotent. Usage: stubs/setup-host.sh <bindir>
# PowerShell goes to $AUTOUPDATE2_PWSH_DIR (default $HOME/.cache/autoupdate2/pwsh-7.6.10) and the certificate to
# $HOME/.cache/autoupdate2/smtp, outside the repository.
set -euo pipefail

if [ $# -ne 1 ]; then
    echo "usage: $0 <bindir>" >&2
    exit 2
fi

STUBS="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
mkdir -p "$1"
BINDIR="$(cd "$1" && pwd)"
PWSH_VERSION=7.6.10
PWSH_DIR="${AUTOUPDATE2_PWSH_DIR:-$HOME/.cache/autoupdate2/pwsh-$PWSH_VERSION}"

# 1. sqlcmd stand-in
dotnet build "$STUBS/sqlcmd/sqlcmd.csproj" -c Release -nologo -v quiet
SQLCMD_EXE="$STUBS/sqlcmd/bin/Release/net48/sqlcmd.exe"
[ -f "$SQLCMD_EXE" ] || { echo "setup-host: $SQLCMD_EXE was not built" >&2; exit 1; }

# 2. PowerShell
if [ ! -x "$PWSH_DIR/pwsh" ]; then
    mkdir -p "$PWSH_DIR"
    dotnet tool install PowerShell --version "$PWSH_VERSION" --tool-path "$PWSH_DIR"
fi
export POWERSHELL_TELEMETRY_OPTOUT=1 POWERSHELL_UPDATECHECK=Off
PS_REPORTED="$("$PWSH_DIR/pwsh" -NoLogo -NoProfile -version)"     # "PowerShell 7.6.10"
PS_REPORTED="${PS_REPORTED##* }"

# 3. Wrappers (exec keeps the process id, so Process.Kill() reaches the real program)
write_wrapper() { # name, command line
    local target="$BINDIR/$1" text
    text="$(printf '#!/bin/sh\n%s\n' "$2")"
    if [ ! -f "$target" ] || [ "$(cat "$target")" != "$text" ]; then
        rm -f "$target"
        printf '%s\n' "$text" > "$target"
    fi
    chmod 755 "$target"
}
for name in sqlcmd SQLCMD; do
    write_wrapper "$name" "exec mono '$SQLCMD_EXE' \"\$@\""
done
for name in powershell POWERSHELL; do
    write_wrapper "$name" "POWERSHELL_TELEMETRY_OPTOUT=1 POWERSHELL_UPDATECHECK=Off exec '$PWSH_DIR/pwsh' \"\$@\""
done

# 4. Mono registry values, written by a small C# program (compiled per run into a temporary folder)
WORK="$(mktemp -d)"
trap 'rm -rf "$WORK"' EXIT
cat > "$WORK/reg.cs" <<'CS'
using System;
using Microsoft.Win32;
static class SetupRegistry
{
    static void Main(string[] args)
    {
        using (RegistryKey ps = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\PowerShell\1"))
        {
            ps.SetValue("Install", 1, RegistryValueKind.DWord);
            ps.Flush();
        }
        using (RegistryKey engine = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\PowerShell\1\PowerShellEngine"))
        {
            engine.SetValue("PowerShellVersion", args[0], RegistryValueKind.String);
            engine.Flush();
        }
        foreach (string service in new[] { "TORDARIXPOSScheduler", "TordarixPOSLicensingService" })
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + service))
            {
                if (key.GetValue("Status") == null)
                    key.SetValue("Status", 4, RegistryValueKind.DWord); // Running
                // Mono keeps registry key names in lower case: the service's own spelling is kept here.
                if (key.GetValue("DisplayName") == null)
                    key.SetValue("DisplayName", service, RegistryValueKind.String);
                key.Flush();
                Console.WriteLine("service " + service + ": Status=" + key.GetValue("Status"));
            }
        }
        Console.WriteLine("PowerShell: Install=1, PowerShellVersion=" + args[0]);
    }
}
CS
mcs -nologo -out:"$WORK/reg.exe" "$WORK/reg.cs"
mono "$WORK/reg.exe" "$PS_REPORTED"

# 5. Mail: a self-signed certificate for smtp.gmail.com, made once and trusted by Mono, and the name on this machine
CERT_DIR="$HOME/.cache/autoupdate2/smtp"
if [ ! -f "$CERT_DIR/cert.pem" ]; then
    mkdir -p "$CERT_DIR"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=smtp.gmail.com" -addext "subjectAltName=DNS:smtp.gmail.com" \
        -keyout "$CERT_DIR/key.pem" -out "$CERT_DIR/cert.pem" 2>/dev/null
fi
cert-sync --quiet --user "$CERT_DIR/cert.pem"
grep -q "[[:space:]]smtp\.gmail\.com\b" /etc/hosts || echo "127.0.0.1 smtp.gmail.com" >> /etc/hosts

echo "setup-host: sqlcmd, SQLCMD, powershell, POWERSHELL in $BINDIR (PowerShell $PS_REPORTED in $PWSH_DIR)"
