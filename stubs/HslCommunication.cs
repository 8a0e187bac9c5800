// Stand-in for the HslCommunication device library, which no registry here serves. The devices
// themselves are not rebuilt: each connection object keeps its own in-memory address space, so a
// value written at an address reads back from it and an address never written reads as zeros.
// No protocol is spoken. Class names are kept, since the driver dispatches on GetType().Name.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace HslCommunication
{
    public class OperateResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = "";
        public OperateResult() { }
        public OperateResult(bool isSuccess, string message = "") { IsSuccess = isSuccess; Message = message; }
    }

    /// <summary>Derives from ConLink's result, which the driver declares where these are passed.
    /// For OperateResult&lt;string&gt; the string constructor is the failure one, so a string read
    /// that succeeds sets IsSuccess and Content.</summary>
    public class OperateResult<T> : ConLink.OperateResult<T>
    {
        public OperateResult() { }
        public OperateResult(T content) : base(content) { }
        public OperateResult(string failure) : base(failure) { }
    }
}

namespace HslCommunication.Core
{
    public enum DataFormat { ABCD, BADC, CDAB, DCBA }

    public class ByteTransform
    {
        private readonly InMemoryDevice device;
        internal ByteTransform(InMemoryDevice device) { this.device = device; }
        public DataFormat DataFormat
        {
            get => (DataFormat)device.ByteOrder;
            set => device.ByteOrder = (int)value;
        }
    }

    /// <summary>
    /// The stand-in device: an address space of areas (the letters of an address, e.g. "D", "M",
    /// "DB1.") of bytes. Word-addressed devices count an address as two bytes, byte-addressed
    /// devices (Siemens) as one. Multi-byte values are stored in the connection's byte order.
    /// </summary>
    public abstract class InMemoryDevice
    {
        private readonly Dictionary<string, byte[]> areas = new Dictionary<string, byte[]>();
        private readonly int unitBytes;
        internal int ByteOrder;

        protected InMemoryDevice(bool wordAddressed, DataFormat format)
        {
            unitBytes = wordAddressed ? 2 : 1;
            ByteOrder = (int)format;
            ByteTransform = new ByteTransform(this);
        }

        public string IpAddress { get; set; } = "127.0.0.1";
        public int Port { get; set; }
        public int ReceiveTimeOut { get; set; }
        public ByteTransform ByteTransform { get; }

        /// <summary>
        /// Always reports success without opening any connection, whereas the library's
        /// ConnectServer reports a failure when the device cannot be reached.
        /// </summary>
        public OperateResult ConnectServer() => new OperateResult(true);
        public OperateResult ConnectClose() => new OperateResult(true);

        // "D100" -> area "D", byte offset 200 on a word device; "DB1.20" -> area "DB1.", offset 20;
        // with bit: "D100.3" -> bit 3 of D100.
        private bool Locate(string address, bool withBit, out string area, out int offset, out int bit)
        {
            area = null; offset = 0; bit = 0;
            if (string.IsNullOrEmpty(address)) return false;
            string a = address.Trim().ToUpperInvariant();
            if (withBit)
            {
                int dot = a.LastIndexOf('.');
                if (dot > 0 && int.TryParse(a.Substring(dot + 1), out bit) && char.IsDigit(a[dot - 1]) && !a.Substring(0, dot).EndsWith("."))
                {
                    string head = a.Substring(0, dot);
                    if (head.IndexOf('.') >= 0 || !head.StartsWith("DB")) a = head;
                    else bit = 0;
                }
                else bit = 0;
            }
            int i = a.Length;
            while (i > 0 && char.IsDigit(a[i - 1])) i--;
            if (i == a.Length || !int.TryParse(a.Substring(i), out int unit)) return false;
            area = a.Substring(0, i);
            offset = unit * unitBytes;
            return bit >= 0 && bit < 16;
        }

        private byte[] Area(string area, int end)
        {
            lock (areas)
            {
                if (!areas.TryGetValue(area, out byte[] mem) || mem.Length < end)
                {
                    var grown = new byte[Math.Max(end, 1024)];
                    if (mem != null) Buffer.BlockCopy(mem, 0, grown, 0, mem.Length);
                    areas[area] = mem = grown;
                }
                return mem;
            }
        }

        private int Bytes(ushort length) => length * unitBytes;

        public OperateResult<byte[]> Read(string address, ushort length)
        {
            if (!Locate(address, false, out string area, out int offset, out _)) return new OperateResult<byte[]>("address not valid: " + address);
            int count = Bytes(length);
            byte[] mem = Area(area, offset + count);
            var data = new byte[count];
            lock (areas) Buffer.BlockCopy(mem, offset, data, 0, count);
            return new OperateResult<byte[]>(data);
        }

        public OperateResult<byte[]> Read(string[] addresses, ushort[] lengths)
        {
            var all = new List<byte>();
            for (int i = 0; i < addresses.Length; i++)
            {
                var one = Read(addresses[i], lengths[i]);
                if (!one.IsSuccess) return one;
                all.AddRange(one.Content);
            }
            return new OperateResult<byte[]>(all.ToArray());
        }

        public OperateResult Write(string address, byte[] value)
        {
            if (value == null || !Locate(address, false, out string area, out int offset, out _)) return new OperateResult(false, "address not valid: " + address);
            byte[] mem = Area(area, offset + value.Length);
            lock (areas) Buffer.BlockCopy(value, 0, mem, offset, value.Length);
            return new OperateResult(true);
        }

        private OperateResult<byte[]> ReadOrdered(string address, int size)
        {
            if (!Locate(address, false, out string area, out int offset, out _)) return new OperateResult<byte[]>("address not valid: " + address);
            byte[] mem = Area(area, offset + size);
            var data = new byte[size];
            lock (areas) Buffer.BlockCopy(mem, offset, data, 0, size);
            return new OperateResult<byte[]>(Order(data));
        }

        private OperateResult WriteOrdered(string address, byte[] bigEndian) => Write(address, Order(bigEndian));

        // Big-endian (ABCD) to the connection's order and back: the reordering is its own inverse.
        private byte[] Order(byte[] b)
        {
            if (b.Length < 2) return b;
            var r = (byte[])b.Clone();
            var format = (DataFormat)ByteOrder;
            if (format == DataFormat.DCBA || format == DataFormat.CDAB)
                Array.Reverse(r);
            if (format == DataFormat.BADC || format == DataFormat.CDAB)
                for (int i = 0; i + 1 < r.Length; i += 2) { byte t = r[i]; r[i] = r[i + 1]; r[i + 1] = t; }
            return r;
        }

        private static byte[] BigEndian(byte[] littleEndian)
        {
            if (BitConverter.IsLittleEndian) Array.Reverse(littleEndian);
            return littleEndian;
        }

        private OperateResult<T> ReadValue<T>(string address, int size, Func<byte[], T> convert)
        {
            var raw = ReadOrdered(address, size);
            if (!raw.IsSuccess) return new OperateResult<T>(raw.Message);
            return new OperateResult<T>(convert(BigEndian(raw.Content)));
        }

        public OperateResult<bool> ReadBool(string address)
        {
            if (!Locate(address, true, out string area, out int offset, out int bit)) return new OperateResult<bool>("address not valid: " + address);
            byte[] mem = Area(area, offset + 2);
            lock (areas) return new OperateResult<bool>((mem[offset + bit / 8] & (1 << (bit % 8))) != 0);
        }

        public OperateResult<bool> ReadCoil(string address) => ReadBool(address);
        public OperateResult<byte> ReadByte(string address) => ReadValue(address, 1, b => b[0]);
        public OperateResult<short> ReadInt16(string address) => ReadValue(address, 2, b => BitConverter.ToInt16(b, 0));
        public OperateResult<ushort> ReadUInt16(string address) => ReadValue(address, 2, b => BitConverter.ToUInt16(b, 0));
        public OperateResult<int> ReadInt32(string address) => ReadValue(address, 4, b => BitConverter.ToInt32(b, 0));
        public OperateResult<ulong> ReadUInt64(string address) => ReadValue(address, 8, b => BitConverter.ToUInt64(b, 0));
        public OperateResult<float> ReadFloat(string address) => ReadValue(address, 4, b => BitConverter.ToSingle(b, 0));
        public OperateResult<double> ReadDouble(string address) => ReadValue(address, 8, b => BitConverter.ToDouble(b, 0));

        public OperateResult<string> ReadString(string address, ushort length)
        {
            var raw = Read(address, length);
            if (!raw.IsSuccess) return new OperateResult<string>(raw.Message);
            return new OperateResult<string> { IsSuccess = true, Content = Encoding.ASCII.GetString(raw.Content).TrimEnd('\0') };
        }

        /// <summary>A string without a length reads up to its first zero byte.</summary>
        public OperateResult<string> ReadString(string address)
        {
            var raw = Read(address, (ushort)(256 / unitBytes));
            if (!raw.IsSuccess) return new OperateResult<string>(raw.Message);
            int end = Array.IndexOf(raw.Content, (byte)0);
            return new OperateResult<string> { IsSuccess = true, Content = Encoding.ASCII.GetString(raw.Content, 0, end < 0 ? raw.Content.Length : end) };
        }

        public OperateResult Write(string address, bool value)
        {
            if (!Locate(address, true, out string area, out int offset, out int bit)) return new OperateResult(false, "address not valid: " + address);
            byte[] mem = Area(area, offset + 2);
            lock (areas)
            {
                int at = offset + bit / 8;
                mem[at] = (byte)(value ? mem[at] | (1 << (bit % 8)) : mem[at] & ~(1 << (bit % 8)));
            }
            return new OperateResult(true);
        }

        public OperateResult Write(string address, byte value) => Write(address, new[] { value });
        public OperateResult Write(string address, short value) => WriteOrdered(address, BigEndian(BitConverter.GetBytes(value)));
        public OperateResult Write(string address, ushort value) => WriteOrdered(address, BigEndian(BitConverter.GetBytes(value)));
        public OperateResult Write(string address, int value) => WriteOrdered(address, BigEndian(BitConverter.GetBytes(value)));
        public OperateResult Write(string address, ulong value) => WriteOrdered(address, BigEndian(BitConverter.GetBytes(value)));
        public OperateResult Write(string address, float value) => WriteOrdered(address, BigEndian(BitConverter.GetBytes(value)));
        public OperateResult Write(string address, double value) => WriteOrdered(address, BigEndian(BitConverter.GetBytes(value)));
        public OperateResult Write(string address, string value)
        {
            var bytes = Encoding.ASCII.GetBytes((value ?? "") + "\0");
            if (bytes.Length % unitBytes != 0) Array.Resize(ref bytes, bytes.Length + 1);
            return Write(address, bytes);
        }
    }
}

namespace HslCommunication.Profinet.Siemens
{
    public enum SiemensPLCS { SIEMENS_TCP, SIEMENS_TCP_200, SIEMENS_TCP_300, SIEMENS_TCP_400, SIEMENS_TCP_1200, SIEMENS_TCP_1500 }

    public class SiemensS7Net : Core.InMemoryDevice
    {
        public SiemensS7Net(SiemensPLCS plc, string ipAddress) : base(false, Core.DataFormat.ABCD)
        {
            IpAddress = ipAddress;
            Port = 102;
        }
    }
}

namespace HslCommunication.Profinet.Omron
{
    public class OmronFinsNet : Core.InMemoryDevice
    {
        public OmronFinsNet() : base(true, Core.DataFormat.CDAB) { Port = 9600; }
        public byte SA1 { get; set; }
        public byte DA2 { get; set; }
    }

    public class OmronFinsUdp : Core.InMemoryDevice
    {
        public OmronFinsUdp() : base(true, Core.DataFormat.CDAB) { Port = 9600; }
        public byte SA1 { get; set; }
        public byte DA2 { get; set; }
        public int ReceiveTimeout { get; set; }
    }

    /// <summary>Serial device: the port settings are kept; no port is opened.</summary>
    public class OmronHostLink : Core.InMemoryDevice
    {
        private readonly SerialPort serialPort = new SerialPort();
        private bool open;
        public OmronHostLink() : base(true, Core.DataFormat.CDAB) { }
        public byte UnitNumber { get; set; }
        public byte SID { get; set; }
        public byte DA2 { get; set; }
        public byte SA2 { get; set; }
        public int ReceiveTimeout { get; set; }
        public void SerialPortInni(Action<SerialPort> initi) => initi(serialPort);
        /// <summary>
        /// Only sets a flag and always succeeds, whereas the library opens the serial port and
        /// reports a failure when it cannot, for example for a port name that does not exist.
        /// </summary>
        public OperateResult Open() { open = true; return new OperateResult(true); }
        public void Close() => open = false;
        public bool IsOpen() => open;
    }
}

namespace HslCommunication.Profinet.Melsec
{
    public class MelsecMcNet : Core.InMemoryDevice
    {
        public MelsecMcNet() : base(true, Core.DataFormat.DCBA) { Port = 6000; }
    }
}

namespace HslCommunication.ModBus
{
    public class ModbusTcpNet : Core.InMemoryDevice
    {
        public ModbusTcpNet(string ipAddress, int port, byte station) : base(true, Core.DataFormat.ABCD)
        {
            IpAddress = ipAddress;
            Port = port;
            Station = station;
        }
        public byte Station { get; set; }
        public Core.DataFormat DataFormat { get => ByteTransform.DataFormat; set => ByteTransform.DataFormat = value; }
    }
}

namespace HslCommunication.Profinet.Inovance
{
    public enum InovanceSeries { INOVANCE_TCP, INOVANCE_TCP_AM, INOVANCE_TCP_H }

    /// <summary>A Modbus TCP device, as the driver casts its connection to ModbusTcpNet.</summary>
    public class InovanceTcpNet : ModBus.ModbusTcpNet
    {
        public InovanceTcpNet() : base("127.0.0.1", 502, 1) { DataFormat = Core.DataFormat.CDAB; }
        public InovanceSeries Series { get; set; }
    }
}

namespace HslCommunication.Robot.KUKA
{
    /// <summary>Variables are named; each name is its own area, read and written whole.</summary>
    public class KukaAvarProxyNet
    {
        private readonly Dictionary<string, byte[]> variables = new Dictionary<string, byte[]>();
        public string IpAddress { get; set; }
        public int Port { get; set; } = 7000;
        public int ReceiveTimeOut { get; set; }
        /// <summary>
        /// Always succeeds without contacting a robot, unlike the library, whose connect fails when
        /// the proxy at IpAddress and Port does not answer.
        /// </summary>
        public OperateResult ConnectServer() => new OperateResult(true);
        public OperateResult ConnectClose() => new OperateResult(true);

        public OperateResult<string> ReadString(string address)
        {
            if (string.IsNullOrEmpty(address)) return new OperateResult<string>("address not valid");
            lock (variables)
                return new OperateResult<string> { IsSuccess = true, Content = variables.TryGetValue(address, out byte[] v) ? Encoding.ASCII.GetString(v) : "" };
        }

        public OperateResult Write(string address, byte[] value)
        {
            if (string.IsNullOrEmpty(address) || value == null) return new OperateResult(false, "address not valid");
            lock (variables) variables[address] = (byte[])value.Clone();
            return new OperateResult(true);
        }

        public OperateResult Write(string address, string value) => Write(address, Encoding.ASCII.GetBytes(value ?? ""));
    }
}
