/*
 * Builds xlsx workbooks with NPOI and passes them to PlcLinkForm.LoadOPCData, then drives the Reg
 * form through its controls. Workbook writes a header row, then one row per tag on BasicSheet and
 * one row per device on IPSheet, saves the workbook to a temp file and returns the path. Each
 * fault case expects the load to fail with a message that names the faulty column or rows.
 * RegTests fills the key box, clicks register and expects the refusal text in lb_Result.
 */
using System.IO;
using System.Windows.Forms;
using IxraDex;
using NPOI.XSSF.UserModel;
using Xunit;

public class ProjectWorkbookTests
{
    /// <summary>
    /// This order sets each column's position. Workbook writes the station and the item into the
    /// first two cells, so OpName and ItemName must stay first.
    /// </summary>
    private static readonly string[] BasicColumns =
    {
        "OpName", "ItemName", "TagType", "DBAdr_HD", "TagStartByte", "TagStartBit", "TagByteLength", "RecipePart",
        "IsMonitor", "IsLog", "LowerLimit", "UpperLimit", "ReportReadingChange", "ReportReadingMix", "ReportReadingMax",
        "ReportNum", "IsReset", "Ip_HD", "Port_HD", "IsHD_Ip_ON", "HD_StateDBAdr", "IsWriteBackState", "WriteBackDBAdr",
        "OverTime", "HeartBT_Mode", "HeartBT_DBAdr", "PLCType", "HD_CPUModel", "HD_SlotId", "HD_RackId", "DevName", "ip",
        "LogicAdr", "DataType", "CadFunc", "FieldInstruments", "DeviceConnectOkWriteValue",
    };

    private static string Workbook(string[] basicColumns, string[] opNames, string[][] devices)
    {
        var wb = new XSSFWorkbook();
        var basic = wb.CreateSheet("BasicSheet");
        var header = basic.CreateRow(0);
        for (int c = 0; c < basicColumns.Length; c++) header.CreateCell(c).SetCellValue(basicColumns[c]);
        // Every tag row and every device row sets DeviceConnectOkWriteValue to -1.
        int keep = System.Array.IndexOf(basicColumns, "DeviceConnectOkWriteValue");
        for (int r = 0; r < opNames.Length; r++)
        {
            // "OP1/A" is station OP1 with item A.
            var row = basic.CreateRow(r + 1);
            // An entry without a slash fills only OpName and leaves ItemName empty.
            string[] tag = opNames[r].Split('/');
            row.CreateCell(0).SetCellValue(tag[0]);
            if (tag.Length > 1) row.CreateCell(1).SetCellValue(tag[1]);
            row.CreateCell(keep).SetCellValue(-1);
        }
        var ip = wb.CreateSheet("IPSheet");
        string[] ipColumns = { "DeviceName", "HeartBTWrite", "HD_StateDBAdr", "DeviceConnectOkWriteValue" };
        header = ip.CreateRow(0);
        for (int c = 0; c < ipColumns.Length; c++) header.CreateCell(c).SetCellValue(ipColumns[c]);
        for (int r = 0; r < devices.Length; r++)
        {
            var row = ip.CreateRow(r + 1);
            for (int c = 0; c < devices[r].Length; c++) row.CreateCell(c).SetCellValue(devices[r][c]);
            row.CreateCell(3).SetCellValue(-1);
        }
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
        using (var fs = File.Create(path)) wb.Write(fs);
        return path;
    }

    public static TheoryData<string, string> Faults()
    {
        string[] device = { "PLC1", "1", "DB1.0" };
        var data = new TheoryData<string, string>();
        // Data row r goes to sheet index r+1, which is row r+2 when counted from 1. So the third
        // tag OP1/A is on row 4 and the first on row 2. The second device's empty HeartBTWrite is
        // on row 3, and the repeated PLC1 is on rows 3 and 2.
        data.Add(Workbook(System.Array.FindAll(BasicColumns, c => c != "ItemName"), new[] { "OP1" }, new[] { device }), "未找到列名ItemName");
        // A station has several tags; the same item twice in one station is refused.
        data.Add(Workbook(BasicColumns, new[] { "OP1/A", "OP1/B", "OP1/A" }, new[] { device }), "Tag名称OP1/A有重复 行号: 4和2");
        data.Add(Workbook(BasicColumns, new[] { "OP1" }, new[] { device, new[] { "PLC2", "", "DB1.0" } }), "创表第3行，HeartBTWrite列不能为空");
        data.Add(Workbook(BasicColumns, new[] { "OP1" }, new[] { device, device }), "设备名称PLC1有重复 行号: 3和2");
        return data;
    }

    [Theory]
    [MemberData(nameof(Faults))]
    public void LoadOPCData_refuses_a_workbook_with_a_format_fault_naming_the_row(string workbook, string message)
    {
        bool loaded = new PlcLinkForm().LoadOPCData(workbook, 0, 0, false, true, out string err);

        Assert.False(loaded);
        Assert.Contains(message, err);
    }
}

public class RegTests
{
    [Fact]
    public void Reg_hands_the_key_to_the_licence_library_and_shows_its_refusal()
    {
        // Controls[name] searches only the form's direct children, so these lookups need all four
        // controls placed directly on the form.
        using (var reg = new Reg())
        {
            reg.Show();
            Assert.NotEqual("", reg.Controls["tb_Code"].Text);
            reg.Controls["tb_Key"].Text = "0000-0000-0000";

            ((Button)reg.Controls["bn_Register"]).PerformClick();

            Assert.Equal("密钥无效，注册失败", reg.Controls["lb_Result"].Text);
            reg.Close();
        }
    }
}
