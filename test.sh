#!/usr/bin/env bash
# Builds every project of the solution into bin/ and runs the tests under Mono and Xvfb.
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build obmetro.sln -nologo -v q && \
xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo --logger "console;verbosity=normal"
