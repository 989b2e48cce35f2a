#!/usr/bin/env bash
# Installs what the tests need (as root), starts the stand-in server, builds, and runs the tests
# under Xvfb; stops the stand-in server again at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete xvfb ca-certificates-mono openssl curl python3 python3-pyftpdlib >/dev/null
bash stubs/start.sh
trap 'bash stubs/stop.sh' EXIT
dotnet build tests/TELRERIX.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Debug/net48/TELRERIX.Tests.dll -noshadow
