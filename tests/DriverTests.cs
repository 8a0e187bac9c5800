/*
 * Tests the driver's byte-buffer converters and its per-tag read, write and status paths.
 * BufferSplitTests hands a raw buffer and a dictionary of TagFormat entries to a converter, which
 * writes each tag's value and code back into those same objects. DeviceNetDriverTests first seeds
 * the static DeviceNetDriver.DriverCache with a device's connection, family and online state,
 * keyed by IP, and with each tag, keyed by its id. It then builds a driver whose calls name only a
 * tag id or an IP. Because that cache is static, entries made by one test stay there for later
 * tests.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IxraDex.DeviceDriver;
using Newtonsoft.Json.Linq;
using OpcBasic;
using Xunit;

public class BufferSplitTests
{
    /// <summary>
    /// Keys each tag by its TagID, the dictionary shape the converters take by ref; two tags with
    /// the same id leave only the later one.
    /// </summary>
    private static ConcurrentDictionary<string, object> Tags(params TagFormat[] tags)
    {
        var cd = new ConcurrentDictionary<string, object>();
        foreach (var t in tags) cd[t.TagID] = t;
        return cd;
    }

    private static TagFormat Tag(ConcurrentDictionary<string, object> cd, string id) => (TagFormat)cd[id];

    /// <summary>
    /// Bit 3 of the first byte, 0x08, is set, so bit reads true. number swaps the two bytes within
    /// each of words 1-2, so 02 01 04 03 becomes 01 02 03 04, the expected 0x01020304. text expects
    /// ABC without the zero byte that follows it.
    /// </summary>
    [Fact]
    public void Word_addressed_family_reads_words_in_BADC_order()
    {
        // Word 0: bit 3 set; words 1-2: the Int32 0x01020304 with the bytes of each word swapped;
        // words 3-4: "ABC".
        byte[] buffer = { 0x08, 0x00, 0x02, 0x01, 0x04, 0x03, (byte)'A', (byte)'B', (byte)'C', 0x00 };
        var cd = Tags(
            new TagFormat { TagID = "bit", TagType = "BOOL", AbsAddrDiff = 0, BitIndex = 3 },
            new TagFormat { TagID = "number", TagType = "DWORD", AbsAddrDiff = 1 },
            new TagFormat { TagID = "text", TagType = "STRING", AbsAddrDiff = 3, BitIndex = 4 },
            new TagFormat { TagID = "past", TagType = "BOOL", AbsAddrDiff = 0, BitIndex = 9 });

        // The call returns true and leaves error empty although past fails, so one bad tag shows
        // only in its own Code; that tag's IsOnLine stays true.
        Assert.True(BufferSplit.BufferToCD_Fins3(DriverText.NFINS_FINSNET, buffer, ref cd, out string error));

        Assert.Equal("", error);
        Assert.Equal(true, Tag(cd, "bit").TagValue);
        Assert.Equal(0x01020304, Tag(cd, "number").TagValue);
        Assert.Equal("ABC", Tag(cd, "text").TagValue);
        Assert.Equal((int)ErrorCode.NoError, Tag(cd, "text").Code);
        // A bit outside the byte read fails that tag alone.
        Assert.Equal((int)ErrorCode.BuffToDicErr, Tag(cd, "past").Code);
        Assert.True(Tag(cd, "past").IsOnLine);
    }

    /// <summary>
    /// The bytes 0x12 0x34, read as WORD, give the short 0x1234, high byte first. For the string at
    /// byte 2, buffer[3] holds 2, so only HI of HIJK is taken, and the 10 before it does not set
    /// the length. Byte 9 is 0x80, which has bit 7 set.
    /// </summary>
    [Fact]
    public void Siemens_converter_reads_bytes_big_endian_and_counted_strings()
    {
        byte[] buffer = new byte[10];
        buffer[0] = 0x12; buffer[1] = 0x34;
        buffer[2] = 10; buffer[3] = 2;
        Encoding.ASCII.GetBytes("HIJK").CopyTo(buffer, 4);
        buffer[9] = 0x80;
        var cd = Tags(
            new TagFormat { TagID = "number", TagType = "WORD", IndexBytes = 0 },
            new TagFormat { TagID = "text", TagType = "STRING", IndexBytes = 2, BitIndex = 4 },
            new TagFormat { TagID = "bit", TagType = "BOOL", IndexBytes = 9, BitIndex = 7 });

        Assert.True(BufferSplit.BufferToCD_Siemens(DriverText.SIEMENS_TCP_1200, buffer, ref cd, out _));

        Assert.Equal((short)0x1234, Tag(cd, "number").TagValue);
        Assert.Equal("HI", Tag(cd, "text").TagValue);
        Assert.Equal(true, Tag(cd, "bit").TagValue);
    }
}

public class DeviceNetDriverTests
{
    private static ConcurrentDictionary<string, object> Cache(string key) =>
        DeviceNetDriver.DriverCache.GetOrAdd(key, _ => new ConcurrentDictionary<string, object>());

    /// <summary>
    /// Gets or creates a nested dictionary inside a cache; the cache holds values as object, so the
    /// slot is cast back.
    /// </summary>
    private static ConcurrentDictionary<string, object> Slot(ConcurrentDictionary<string, object> cache, string key) =>
        (ConcurrentDictionary<string, object>)cache.GetOrAdd(key, _ => new ConcurrentDictionary<string, object>());

    // A device and its tags as the driver's caches hold them once loaded and connected.
    private static void Device(string ip, string type, object connection)
    {
        // Keys a device by its IP in three slots: IpConnList holds the connection object,
        // DeviceAndType the family text, and HdConnState a state already marked online.
        var device = Cache(CacheType.Cache_Device);
        Slot(device, CacheType.IpConnList)[ip] = connection;
        Slot(device, CacheType.DeviceAndType)[ip] = type;
        Slot(device, CacheType.HdConnState)[ip] = new HDConnState { IsConnOnLine = true, IpAdrrHardware = ip };
    }

    private static TagFormat Tag(string id, string ip, int typeId, string address)
    {
        // OpIpList maps the station name OP-<ip> to the same IP the tag carries.
        Slot(Cache(CacheType.Cache_Device), CacheType.OpIpList)["OP-" + ip] = ip;
        // The read, write and DbName addresses all take the same text, so a write and the read
        // after it hit one address; an empty address makes the tags the tests expect to fail.
        var tag = new TagFormat
        {
            TagID = id, OpName = "OP-" + ip, IP = ip, TagTypeID = typeId, Length = 4,
            DbName = address, TagDbAndStartAdr = address, TagDbAndStartAdrWrite = address,
        };
        Cache(CacheType.Cache_Tag)[id] = tag;
        return tag;
    }

    /// <summary>
    /// An empty id fails both calls. The out TagFormat is still an object, because its TagID is
    /// read without a null check, and that TagID is null.
    /// </summary>
    [Fact]
    public void Refuses_an_empty_tag_id()
    {
        var driver = new DeviceNetDriver();

        Assert.False(driver.ReadPLC_TF("", out TagFormat tf));
        Assert.Null(tf.TagID);
        Assert.False(driver.WritePLC("", 1));
    }

    /// <summary>
    /// Each row pairs a family name with a connection for the IP plc-&lt;family&gt;, the same IP
    /// the write test builds. Only the HostLink connection is opened here.
    /// </summary>
    public static TheoryData<string, object> Families()
    {
        string Ip(string type) => "plc-" + type;
        var hostLink = new HslCommunication.Profinet.Omron.OmronHostLink { IpAddress = Ip(DriverText.HOSTLINK) };
        hostLink.Open();
        return new TheoryData<string, object>
        {
            { DriverText.SIEMENS_TCP_1200, new HslCommunication.Profinet.Siemens.SiemensS7Net(HslCommunication.Profinet.Siemens.SiemensPLCS.SIEMENS_TCP_1200, Ip(DriverText.SIEMENS_TCP_1200)) },
            { DriverText.FINSNET, new HslCommunication.Profinet.Omron.OmronFinsNet { IpAddress = Ip(DriverText.FINSNET) } },
            { DriverText.FINSNET_CJ2M, new HslCommunication.Profinet.Omron.OmronFinsNet { IpAddress = Ip(DriverText.FINSNET_CJ2M) } },
            { DriverText.NFINS_FINSNET, new ConLink.Profinet.Omron.OmronFinsNet { IpAddress = Ip(DriverText.NFINS_FINSNET) } },
            { DriverText.NFINS_FINSUDP, new ConLink.Profinet.Omron.OmronFinsUdp { IpAddress = Ip(DriverText.NFINS_FINSUDP) } },
            { DriverText.HOSTLINK, hostLink },
            { DriverText.MC, new HslCommunication.Profinet.Melsec.MelsecMcNet { IpAddress = Ip(DriverText.MC) } },
            { DriverText.ModbusTcp, new HslCommunication.ModBus.ModbusTcpNet(Ip(DriverText.ModbusTcp), 502, 1) },
            { DriverText.INOVANCE_TCP, new HslCommunication.Profinet.Inovance.InovanceTcpNet { IpAddress = Ip(DriverText.INOVANCE_TCP) } },
            { DriverText.KUKA_AVAR, new HslCommunication.Robot.KUKA.KukaAvarProxyNet { IpAddress = Ip(DriverText.KUKA_AVAR) } },
        };
    }

    /// <summary>
    /// For each family, 1234 written to D100 reads back, compared as text so that any numeric type
    /// passes. A tag with an empty address fails its write. A raw byte write by IP succeeds at D10
    /// and fails at an empty address.
    /// </summary>
    [Theory]
    [MemberData(nameof(Families))]
    public void A_write_reports_whether_the_device_took_it(string type, object connection)
    {
        string ip = "plc-" + type;
        Device(ip, type, connection);
        Tag("good-" + type, ip, (int)EnumTagTypeID.INT32, "D100");
        Tag("bad-" + type, ip, (int)EnumTagTypeID.INT32, "");
        var driver = new DeviceNetDriver();

        Assert.True(driver.WritePLC("good-" + type, 1234));
        Assert.True(driver.ReadPLC("good-" + type, out object value));
        Assert.Equal("1234", value.ToString());
        // An address the device refuses fails the write.
        Assert.False(driver.WritePLC("bad-" + type, 1234));
        Assert.True(driver.WritePLC_Bytes_Ip(ip, "D10", new byte[] { 1, 2 }));
        Assert.False(driver.WritePLC_Bytes_Ip(ip, "", new byte[] { 1, 2 }));
    }

    /// <summary>
    /// Type id 16 is written as -1 on a FINS family and on HostLink, then read back as -1 through
    /// each.
    /// </summary>
    [Fact]
    public void Signed_byte_tags_take_negative_values()
    {
        Device("plc-sbyte", DriverText.NFINS_FINSNET, new ConLink.Profinet.Omron.OmronFinsNet { IpAddress = "plc-sbyte" });
        Tag("sbyte", "plc-sbyte", 16, "D20");
        var hostLink = new HslCommunication.Profinet.Omron.OmronHostLink { IpAddress = "plc-hostlink" };
        hostLink.Open();
        Device("plc-hostlink", DriverText.HOSTLINK, hostLink);
        Tag("sbyte-hostlink", "plc-hostlink", 16, "D20");
        var driver = new DeviceNetDriver();

        Assert.True(driver.WritePLC("sbyte", -1));
        Assert.True(driver.ReadPLC("sbyte", out object value));
        Assert.Equal("-1", value.ToString());
        Assert.True(driver.WritePLC("sbyte-hostlink", -1));
        Assert.True(driver.ReadPLC("sbyte-hostlink", out value));
        Assert.Equal("-1", value.ToString());

        // The simulator takes the same value into the station's list.
        var station = new ConcurrentDictionary<string, object> { ["sbyte-sim"] = Tag("sbyte-sim", "plc-sim", 16, "D20") };
        Cache(CacheType.Cache_OpQualityDataList)["OP-plc-sim"] = new ConcurrentDictionary<string, object> { [CacheType.TagAdrListTagFormat] = station };
        // WritePLC_SIM is static and runs with no device registered for plc-sim. It finds station
        // OP-plc-sim in Cache_OpQualityDataList and stores the value, as sbyte -1, in the
        // TagFormat held in that station's tag list.
        DeviceNetDriver.WritePLC_SIM("sbyte-sim", -1);
        Assert.Equal((sbyte)-1, ((TagFormat)station["sbyte-sim"]).TagValue);
    }

    [Fact]
    public void Opc_ua_tags_write_read_and_report_a_failed_read()
    {
        // ConnectServer needs a non-blank URL. It creates the Session, and the client counts as
        // connected only while that Session exists.
        var client = new OpcUaHelper.OpcUaClient();
        client.ConnectServer("opc.tcp://server").Wait();
        Device("plc-opcua", DriverText.OPCUA, client);
        Tag("ua-sbyte", "plc-opcua", 16, "ns=2;s=A");
        Tag("ua-text", "plc-opcua", (int)EnumTagTypeID.STRING, "ns=2;s=B");
        var number = Tag("ua-number", "plc-opcua", (int)EnumTagTypeID.INT16, "ns=2;s=B");
        var driver = new DeviceNetDriver();

        Assert.True(driver.WritePLC("ua-sbyte", -1));
        Assert.True(driver.ReadPLC("ua-sbyte", out object value));
        // Here the value comes back typed as sbyte, not as text.
        Assert.Equal((sbyte)-1, value);

        // A node holding text read as a number fails that tag in the list.
        Assert.True(driver.WritePLC("ua-text", "abc"));
        // ua-text and ua-number share node ns=2;s=B, so the INT16 read meets the text just written
        // there. ReadTagList_OpcUa still returns true; the failure shows only in that tag's Code
        // and IsOnLine.
        var list = new ConcurrentDictionary<string, object>();
        list["ua-number"] = number;
        Assert.True(driver.ReadTagList_OpcUa(ref list, out _));
        var read = (TagFormat)list["ua-number"];
        Assert.NotEqual(0, read.Code);
        Assert.False(read.IsOnLine);
    }

    /// <summary>
    /// ReadQualityDataList finds the group by station name and reads its TagAdrListTagFormat list.
    /// With the connection slot holding text, the read fails and the out value is null.
    /// </summary>
    [Fact]
    public void A_group_read_whose_tag_read_throws_reports_failure()
    {
        // After StopServer a connection slot holds a status text instead of a connection.
        Device("plc-closed", DriverText.MC, "关闭时间");
        var tag = Tag("closed", "plc-closed", (int)EnumTagTypeID.INT16, "D1");
        var group = new ConcurrentDictionary<string, object>();
        group[CacheType.TagAdrListTagFormat] = new ConcurrentDictionary<string, object> { ["closed"] = tag };
        Cache(CacheType.Cache_OpQualityDataList)["OP-plc-closed"] = group;

        Assert.False(new DeviceNetDriver().ReadQualityDataList("OP-plc-closed", out var value));
        Assert.Null(value);
    }

    /// <summary>
    /// CheckDeviceOnLine returns one state per device, with its IP and an OnLine flag. The MC
    /// device still reports online after the OPC UA check fails.
    /// </summary>
    [Fact]
    public void Device_states_list_every_device_when_one_check_throws()
    {
        // An OPC UA device without its tag list makes its own check throw.
        var client = new OpcUaHelper.OpcUaClient();
        client.ConnectServer("opc.tcp://server").Wait();
        Device("plc-no-list", "OPCUA", client);
        Device("plc-mc", DriverText.MC, new HslCommunication.Profinet.Melsec.MelsecMcNet { IpAddress = "plc-mc" });

        var states = new DeviceNetDriver().CheckDeviceOnLine();

        Assert.False(states.Single(s => s.IP == "plc-no-list").OnLine);
        Assert.True(states.Single(s => s.IP == "plc-mc").OnLine);
    }

    [Fact]
    public void Web_api_device_results_follow_the_gateway_answer()
    {
        // Binding port 0 lets the system pick a free port. The listener is stopped so that
        // HttpListener can take that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string ip = "127.0.0.1:" + port;
        // The device's IP includes the port, and its connection slot holds only the text NULL; the
        // results come from the HTTP listener below.
        Device(ip, DriverText.S7_MODBUSTCP, "NULL");
        foreach (string id in new[] { "web-ok", "web-busy", "web-missing" }) Tag(id, ip, (int)EnumTagTypeID.INT16, "D1");
        using (var gateway = new HttpListener())
        {
            gateway.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
            gateway.Start();
            // The stand-in gateway answers 42 for web-ok, code 5 for web-busy and leaves
            // web-missing out of its answer.
            Task.Run(() =>
            {
                while (gateway.IsListening)
                {
                    HttpListenerContext call;
                    // GetContext blocks until a request arrives. Once the using block stops and
                    // disposes the listener, it throws and the loop ends.
                    try { call = gateway.GetContext(); } catch (HttpListenerException) { return; } catch (System.ObjectDisposedException) { return; }
                    var request = JObject.Parse(new System.IO.StreamReader(call.Request.InputStream).ReadToEnd());
                    var signals = new JArray();
                    foreach (var signal in request["SignalList"])
                    {
                        string id = (string)signal["tag_id"];
                        if (id == "web-missing") continue;
                        bool busy = id == "web-busy";
                        signals.Add(new JObject { ["tag_id"] = id, ["tag_value"] = "42", ["code"] = busy ? "5" : "0", ["message"] = busy ? "busy" : "" });
                    }
                    byte[] body = Encoding.UTF8.GetBytes(new JObject { ["Message"] = "", ["SignalList"] = signals }.ToString());
                    call.Response.OutputStream.Write(body, 0, body.Length);
                    call.Response.Close();
                }
            });
            var driver = new DeviceNetDriver();

            // A nonzero code in the answer fails the write. A read returns the string 42. An id
            // missing from the answer fails the read with a nonzero Code.
            Assert.True(driver.WritePLC("web-ok", 7));
            Assert.False(driver.WritePLC("web-busy", 7));
            Assert.True(driver.ReadPLC("web-ok", out object value));
            Assert.Equal("42", value);
            Assert.False(driver.ReadPLC_TF("web-missing", out TagFormat missing));
            Assert.NotEqual(0, missing.Code);
        }
    }
}
