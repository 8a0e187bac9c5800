using System.Collections.Concurrent;
using System.Text;
using IxraDex.DeviceDriver;
using OpcBasic;
using Xunit;

public class BufferSplitTests
{
    private static ConcurrentDictionary<string, object> Tags(params TagFormat[] tags)
    {
        var cd = new ConcurrentDictionary<string, object>();
        foreach (var t in tags) cd[t.TagID] = t;
        return cd;
    }

    private static TagFormat Tag(ConcurrentDictionary<string, object> cd, string id) => (TagFormat)cd[id];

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

        Assert.True(BufferSplit.BufferToCD_Fins3(DriverText.TypeD, buffer, ref cd, out string error));

        Assert.Equal("", error);
        Assert.Equal(true, Tag(cd, "bit").TagValue);
        Assert.Equal(0x01020304, Tag(cd, "number").TagValue);
        Assert.Equal("ABC", Tag(cd, "text").TagValue);
        Assert.Equal((int)ErrorCode.NoError, Tag(cd, "text").Code);
        // A bit outside the byte read fails that tag alone.
        Assert.Equal((int)ErrorCode.BuffToDicErr, Tag(cd, "past").Code);
        Assert.True(Tag(cd, "past").IsOnLine);
    }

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

        Assert.True(BufferSplit.BufferToCD_Siemens(DriverText.TypeA5, buffer, ref cd, out _));

        Assert.Equal((short)0x1234, Tag(cd, "number").TagValue);
        Assert.Equal("HI", Tag(cd, "text").TagValue);
        Assert.Equal(true, Tag(cd, "bit").TagValue);
    }
}

public class DeviceNetDriverTests
{
    [Fact]
    public void Refuses_an_empty_tag_id()
    {
        var driver = new DeviceNetDriver();

        Assert.False(driver.ReadPLC_TF("", out TagFormat tf));
        Assert.Null(tf.TagID);
        Assert.False(driver.WritePLC("", 1));
    }
}
