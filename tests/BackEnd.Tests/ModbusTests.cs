/*
 * Tests ModbusTcpInf, which serves Modbus TCP and fills its tables by polling a FatekPlc object
 * that the fixture creates. One fixture, and so one server and PLC, is shared by every test in the
 * class. Request builds a raw Modbus TCP frame, and Registers and Bits decode the answers to read
 * requests. The tests cover PLC values reaching holding registers and coils, a work order list
 * appearing in discrete inputs and input registers, and the custom function code.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ModbusInterface;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// One ModbusTcpInf(0, "FatekPLC") as shipped: Modbus server on the configured port, polling the PLC
    /// stand-in at 127.0.0.1:500 named in XML\FatekPLC.xml.
    /// </summary>
    public class ModbusFixture : IDisposable
    {
        public readonly FatekPLC.FatekPlc Plc = new FatekPLC.FatekPlc(500, 1);
        public readonly ModbusTcpInf Interface = new ModbusTcpInf(0, "FatekPLC");

        /// <summary>
        /// Disposes the interface before the PLC it polls.
        /// </summary>
        public void Dispose()
        {
            Interface.Dispose();
            Plc.Dispose();
        }
    }

    public class ModbusTests : IClassFixture<ModbusFixture>
    {
        readonly ModbusFixture fixture;

        public ModbusTests(ModbusFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A Modbus TCP request to the server on 127.0.0.1; returns the response PDU.
        /// </summary>
        static byte[] Request(params byte[] pdu)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", 15020))
            {
                NetworkStream stream = client.GetStream();
                // The header carries transaction id 7, protocol 0, a length of the PDU plus the
                // unit id byte, then unit id 1. A 5-byte read PDU gives a length of 6.
                byte[] frame = new byte[] { 0, 7, 0, 0, 0, (byte)(pdu.Length + 1), 1 }.Concat(pdu).ToArray();
                stream.Write(frame, 0, frame.Length);
                byte[] header = new byte[7];
                int read = 0;
                while (read < 7) read += stream.Read(header, read, 7 - read);
                // The length field counts the unit id, so the PDU is one byte shorter. The reads
                // loop because Read can return fewer bytes than asked.
                byte[] answer = new byte[(header[4] << 8 | header[5]) - 1];
                read = 0;
                while (read < answer.Length) read += stream.Read(answer, read, answer.Length - read);
                return answer;
            }
        }

        static ushort[] Registers(byte code, int start, int count)
        {
            // Start and count are sent big-endian with a zero high byte, so both must be below
            // 256.
            byte[] answer = Request(code, 0, (byte)start, 0, (byte)count);
            // Skips the function code and byte count; each register then takes two bytes, high
            // byte first.
            return Enumerable.Range(0, count).Select(i => (ushort)(answer[2 + 2 * i] << 8 | answer[3 + 2 * i])).ToArray();
        }

        static bool[] Bits(byte code, int start, int count)
        {
            byte[] answer = Request(code, 0, (byte)start, 0, (byte)count);
            // Bits are packed eight to a byte, lowest address in the lowest bit: bit 9 is bit 1 of
            // the second data byte.
            return Enumerable.Range(0, count).Select(i => (answer[2 + i / 8] >> (i % 8) & 1) == 1).ToArray();
        }

        [Fact]
        public void PlcValuesReachTheModbusTablesThroughThePolling()
        {
            fixture.Plc.SetM(0, true);
            fixture.Plc.SetM(2, true);
            fixture.Plc.SetD(10, 1234);
            fixture.Plc.SetD(11, -5);
            fixture.Plc.SetD(12, 77);
            fixture.Plc.SetDD(20, 100000);

            Stopwatch watch = Stopwatch.StartNew();
            ushort[] holding;
            do
            {
                Thread.Sleep(200);
                holding = Registers(3, 0, 7);
            }
            while (holding[6] == 0 && watch.ElapsedMilliseconds < 10000);

            // Registers 0 and 1 hold a float, high word first, and D10's 1234 arrives as 123.4.
            Assert.Equal(123.4f, BitConverter.ToSingle(BitConverter.GetBytes(holding[0] << 16 | holding[1]), 0));
            Assert.Equal(-5, (short)holding[4]);
            // DD20 spans registers 5 and 6, high word first: 100000 is 1 × 65536 + 34464.
            Assert.Equal(100000, holding[5] << 16 | holding[6]);
            // M0002 and D00012 are read but not configured, so Scale03Running stays off.
            Assert.Equal(new[] { true, false, false, false }, Bits(1, 0, 4));
        }

        [Fact]
        public void AFilledWorkOrderListShowsInTheRegisters()
        {
            string[] values = { "Y", "N", "N", "N", "Y", "N", "N", "N", "N", "Y", "WO20261214A", "F01", "12", "3", "4", "B01", "10", "2", "5", "PN1", "6", "PN2", "7", "PN3" };
            // Change events are off while the list is filled, so ResetBindings raises a single
            // reset for the whole list.
            fixture.Interface.blWO.RaiseListChangedEvents = false;
            fixture.Interface.blWO.Clear();
            values.ToList().ForEach(fixture.Interface.blWO.Add);
            fixture.Interface.blWO.RaiseListChangedEvents = true;
            fixture.Interface.blWO.ResetBindings();

            // The first ten values become discrete inputs 0 to 9, with Y as on.
            Assert.Equal(new[] { true, false, false, false, true, false, false, false, false, true }, Bits(2, 0, 10));
            ushort[] input = Registers(4, 0, 23);
            // Input registers 0 to 5 hold the order number as two ASCII characters each, high byte
            // first. The 11 characters are padded with a space to fill 12 bytes.
            Assert.Equal("WO20261214A ", string.Concat(input.Take(6).Select(w => "" + (char)(w >> 8) + (char)(w & 0xFF))));
            // Registers 20 to 22 carry 12, 3 and 4, the list entries that follow F01.
            Assert.Equal(new ushort[] { 12, 3, 4 }, input.Skip(20).Take(3));
        }

        [Fact]
        public void TheCustomFunctionCodeRaisesTheRefresh()
        {
            int refreshed = 0;
            fixture.Interface.CustomFunCodeRefreshWOEvent += () => refreshed++;
            // Function 65 is answered with just its code and raises the refresh event once.
            // Function 6 comes back as exception 0x86 with code 1, illegal function.
            Assert.Equal(new byte[] { 65 }, Request(65));
            Assert.Equal(1, refreshed);
            Assert.Equal(new byte[] { 0x86, 1 }, Request(6, 0, 0, 0, 1));
        }
    }
}
