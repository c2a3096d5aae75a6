#!/bin/bash
# Builds the site and runs the tests under Mono, starting the directory stand-in first.
set -e
top=$(cd "$(dirname "$0")" && pwd)
bash "$top/stubs/ldap/start.sh"
dotnet build "$top/MobileMail/MobileMail.csproj" -v q -nologo
dotnet test "$top/tests/MobileMail.Tests.csproj" -nologo --logger "trx;LogFileName=results.trx" --results-directory "$top/run/tests" "$@"
