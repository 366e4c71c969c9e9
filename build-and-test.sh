#!/usr/bin/env bash
# Builds every project of BackEnd.sln and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BackEnd.sln -c Release
packages="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/BackEnd.Tests/bin/Release/net48/BackEnd.Tests.dll -parallel none
