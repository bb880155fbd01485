#!/usr/bin/env bash
cd "$(dirname "$0")/.." && mkdir -p out && trap 'kill 0' EXIT
/usr/bin/python3 stubs/ventus_plc.py 127.0.0.1 502 12 270 8 1013 &
/usr/bin/python3 stubs/ventus_plc.py 127.0.0.2 502 9 180 7 1009 &
/usr/bin/python3 stubs/smtp_server.py 127.0.0.1 2525 out/mail &
dotnet run stubs/ServiceBus.cs -- out/bus &
dotnet build src && cd src && "$@" dotnet bin/Debug/net10.0/Gartatro.Rm.DataCollector.dll
