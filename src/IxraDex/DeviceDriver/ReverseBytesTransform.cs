using System;
using System.Text;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Reads values out of a device buffer in the byte order of DataFormat: ABCD is big-endian,
    /// DCBA little-endian, BADC swaps the two bytes of each 16-bit word, CDAB reverses the order of
    /// the words.
    /// </summary>
    public class ReverseBytesTransform
    {
        public DataFormat DataFormat { get; set; } = DataFormat.ABCD;

        /// <summary>The bits of length bytes from index, lowest bit of each byte first.</summary>
        public bool[] TransBool(byte[] buffer, int index, int length)
        {
            bool[] bits = new bool[length * 8];
            for (int i = 0; i < bits.Length; i++)
                bits[i] = (buffer[index + i / 8] & (1 << (i % 8))) != 0;
            return bits;
        }

        public byte TransByte(byte[] buffer, int index) => buffer[index];

        public byte[] TransByte(byte[] buffer, int index, int length)
        {
            byte[] bytes = new byte[length];
            Array.Copy(buffer, index, bytes, 0, length);
            return bytes;
        }

        public short TransInt16(byte[] buffer, int index) => BitConverter.ToInt16(Ordered(buffer, index, 2), 0);
        public ushort TransUInt16(byte[] buffer, int index) => BitConverter.ToUInt16(Ordered(buffer, index, 2), 0);
        public int TransInt32(byte[] buffer, int index) => BitConverter.ToInt32(Ordered(buffer, index, 4), 0);
        public ulong TransUInt64(byte[] buffer, int index) => BitConverter.ToUInt64(Ordered(buffer, index, 8), 0);
        public float TransSingle(byte[] buffer, int index) => BitConverter.ToSingle(Ordered(buffer, index, 4), 0);
        public double TransDouble(byte[] buffer, int index) => BitConverter.ToDouble(Ordered(buffer, index, 8), 0);

        public string TransString(byte[] buffer, int index, int length, Encoding encoding) => encoding.GetString(buffer, index, length);

        /// <summary>The value's bytes, in the machine's own order for BitConverter.</summary>
        private byte[] Ordered(byte[] buffer, int index, int size)
        {
            byte[] b = TransByte(buffer, index, size);
            // To big-endian: DCBA and CDAB reverse the whole value, BADC and CDAB then swap the
            // bytes of each word.
            if (DataFormat == DataFormat.DCBA || DataFormat == DataFormat.CDAB)
                Array.Reverse(b);
            if (DataFormat == DataFormat.BADC || DataFormat == DataFormat.CDAB)
                for (int i = 0; i + 1 < b.Length; i += 2) { byte t = b[i]; b[i] = b[i + 1]; b[i + 1] = t; }
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            return b;
        }
    }
}
