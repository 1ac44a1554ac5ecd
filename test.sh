#!/usr/bin/env bash
# Builds SolriRex.sln, then runs its tests inside a network namespace made for them: loopback up
# and one veth pair with 198.51.100.1/24, so that no discovery or reboot broadcast that the tests
# send can leave this machine. Arguments go on to dotnet test.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v ip >/dev/null 2>&1; then
    apt-get update && apt-get install -y iproute2
fi

dotnet build SolriRex.sln

unshare --net bash -euc '
    ip link set lo up
    ip link add solri0 type veth peer name solri1
    ip addr add 198.51.100.1/24 broadcast 198.51.100.255 dev solri0
    ip link set solri0 up
    ip link set solri1 up
    dotnet test --no-build SolriRex.sln "$@"
' test.sh "$@"
