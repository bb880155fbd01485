# Stand-in for a Ventus PLC at IP:PORT, serving V0 to V3 as its holding registers 0 to 3 over Modbus TCP.
import asyncio, sys
from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server.async_io import ModbusTcpServer


async def main(ip, port, *values):
    registers = ModbusSlaveContext(hr=ModbusSequentialDataBlock(0, [int(value) for value in values]), zero_mode=True)
    server = ModbusTcpServer(ModbusServerContext(registers), address=(ip, int(port)))
    serving = asyncio.create_task(server.serve_forever())
    await server.serving
    print(f"PLC stand-in listening on {ip}:{port}", flush=True)
    await serving

asyncio.run(main(*sys.argv[1:]))
