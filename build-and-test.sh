#!/usr/bin/env bash
# Builds every project of BackEnd.sln and runs the tests under Mono, with the licensing API
# stand-in (stubs/) running and reached through http_proxy for the test run only.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BackEnd.sln -c Release
stub_port="${STUB_PORT:-8399}"
mono stubs/LicensingApiStub/bin/Release/net48/LicensingApiStub.exe "$stub_port" &
stub_pid=$!
trap 'kill $stub_pid' EXIT
for _ in $(seq 50); do
  (echo > "/dev/tcp/127.0.0.1/$stub_port") 2>/dev/null && break
  sleep 0.2
done
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
http_proxy="http://127.0.0.1:$stub_port" \
  mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/BackEnd.Tests/bin/Release/net48/BackEnd.Tests.dll -parallel none
