using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace IxraDex.DeviceDriver
{
    /// <summary>Log names shared by the driver's device families.</summary>
    public static class GlobalConst
    {
        public const string GC_CONNECTSecsState = "CONNECTSecsState";
    }

    /// <summary>Time formats.</summary>
    public static class TimeHandle
    {
        public const string FormatDate_Standard = "yyyy-MM-dd HH:mm:ss.fff";
    }

    /// <summary>A byte block that grows by concatenation.</summary>
    public class ByteArray
    {
        private readonly byte[] bytes;

        public ByteArray(byte[] bytes)
        {
            this.bytes = (byte[])bytes.Clone();
        }

        public static ByteArray operator +(ByteArray first, ByteArray second)
        {
            byte[] joined = new byte[first.bytes.Length + second.bytes.Length];
            Buffer.BlockCopy(first.bytes, 0, joined, 0, first.bytes.Length);
            Buffer.BlockCopy(second.bytes, 0, joined, first.bytes.Length, second.bytes.Length);
            return new ByteArray(joined);
        }

        public byte[] getBytes() => (byte[])bytes.Clone();
    }

    /// <summary>Tag type codes (the EnumTagTypeID values) under the names the write converters use.</summary>
    public enum TagType
    {
        Short = EnumTagTypeID.INT16,
        Int32 = EnumTagTypeID.INT32,
        Float = EnumTagTypeID.FLOAT,
        ULong = EnumTagTypeID.UINT64,
        String = EnumTagTypeID.STRING,
        Boolen = EnumTagTypeID.BOOL,
        Byte = EnumTagTypeID.BYTE,
        UInt16 = EnumTagTypeID.UINT16,
        Double = EnumTagTypeID.DOUBLE,
        Byte_Raw = EnumTagTypeID.BYTES,
        Sbyte = 16,
    }

    /// <summary>Tag type codes (the EnumTagTypeID values) under the names of the FINS family.</summary>
    public enum OmronFinsTypeCode
    {
        Int16 = EnumTagTypeID.INT16,
        Int32 = EnumTagTypeID.INT32,
        Single = EnumTagTypeID.FLOAT,
        UInt64 = EnumTagTypeID.UINT64,
        String = EnumTagTypeID.STRING,
        Bool = EnumTagTypeID.BOOL,
        Byte = EnumTagTypeID.BYTE,
        UInt16 = EnumTagTypeID.UINT16,
        Double = EnumTagTypeID.DOUBLE,
        Byte_Arry = EnumTagTypeID.BYTES,
        SByte = 16,
    }

    /// <summary>Tag type codes (the EnumTagTypeID values) under the names of the Inovance family.</summary>
    public enum Tag_DataType_Enum
    {
        Int_16 = EnumTagTypeID.INT16,
        Int = EnumTagTypeID.INT32,
        Float = EnumTagTypeID.FLOAT,
        ULLLong = EnumTagTypeID.UINT64,
        String = EnumTagTypeID.STRING,
        Coil = EnumTagTypeID.BOOL,
        Bool = EnumTagTypeID.BYTE,
        UShort = EnumTagTypeID.UINT16,
        Double = EnumTagTypeID.DOUBLE,
        ByteArray = EnumTagTypeID.BYTES,
    }

    /// <summary>A read or write request to the web API device.</summary>
    public class msgRequest
    {
        public string ReqCode { get; set; }
        public string ControllerCode { get; set; }
        public string Count { get; set; }
        public List<Signal> SignalList { get; set; }
    }

    /// <summary>The web API device's answer.</summary>
    public class msgResponse
    {
        public string Message { get; set; }
        public List<Signal> SignalList { get; set; }
    }

    /// <summary>HTTP client of the web API device: posts the request as JSON to the device's ip.</summary>
    public static class InterfaceCall
    {
        private const int TimeoutMs = 3000;

        public static msgResponse RequestPost_Read(string ip, msgRequest request) => Post(ip, "read", request);

        public static msgResponse RequestPost_Write(string ip, msgRequest request) => Post(ip, "write", request);

        private static msgResponse Post(string ip, string action, msgRequest request)
        {
            var web = (HttpWebRequest)WebRequest.Create("http://" + ip + "/api/" + action);
            web.Method = "POST";
            web.ContentType = "application/json";
            web.Timeout = TimeoutMs;
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            using (var stream = web.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (var response = web.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return JsonConvert.DeserializeObject<msgResponse>(reader.ReadToEnd());
        }
    }
}

namespace Init
{
    /// <summary>Start-up checks.</summary>
    public static class Initialization
    {
        /// <summary>The licence check: true only when the licence library accepts this machine.</summary>
        public static bool Reflex003()
        {
            return IxraDex.DeviceDriver.License.KeyWordNew(out _);
        }
    }
}
