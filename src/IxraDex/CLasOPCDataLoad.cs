/*
 * Shared definitions for a device driver layer: enums for byte order, tag data types and error
 * codes, a connection-state pair, event delegates, the TagFormat record that carries one tag's
 * configuration, value and status, and DriverInterface, the contract a driver implements. Through
 * that contract a driver is filled from two DataTables by LoadCache, started and stopped, read and
 * written by tag ID, op name, IP or raw address, and it reports through its tag-change, PLC-state
 * and log events.
 */
using IxraDex.DeviceDriver;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Letters name how the four bytes of a 32-bit value are ordered: ABCD as stored, DCBA fully
/// reversed, BADC with the bytes swapped inside each pair, CDAB with the two pairs swapped.
/// </summary>
public enum DataFormat
{
    ABCD,
    BADC,
    CDAB,
    DCBA
}
/// <summary>
/// Values are explicit codes and not in order, so moving a member changes nothing, but a new member
/// given no value would take the previous member's value plus one, 42 after METHOD.
/// </summary>
public enum EnumTagTypeID
{
    INT16 = 2,
    INT32 = 3,
    UINT64=7,
    STRING=8,
    BOOL = 11,
    FLOAT = 4,
    BYTE = 17,
    UINT16 = 18,
    DOUBLE = 19,
    BYTES = 21,
    OBJECT = 31,
    METHOD = 41
};
public struct HDConnState
{
    public bool IsConnOnLine;
    public string IpAdrrHardware;
}

namespace IxraDex
{
    public delegate void LoadOPCDataHandler();
}

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Zero means no error and the failure codes are negative, while SysRetuen at 100 and Success
    /// at 1 are positive; Undefined is listed first, yet its value -5 falls between TagNotCaChe and
    /// OperateTimeout.
    /// </summary>
    public enum ErrorCode
    {
        Undefined = -5,//未定义
        SysRetuen =100,//系统返回值，暂定100
        NoError = 0,
        /// <summary>
        /// 2022-8-5通信断开
        /// </summary>
        Offline = -1,
        /// <summary>
        /// 整块数据批量读取超出整机地址空间，PLC读不到
        /// </summary>
        GroupReadOverLength = -2,
        /// <summary>
        /// 转化错误
        /// </summary>
        BuffToDicErr = -3,
        /// <summary>
        /// 重新调用一次，缓存区找不到tagID
        /// </summary>
        TagNotCaChe = -4,
        OperateTimeout = -6,
        GenericError = -7,
        AlreadyExits = -8,
        NotExits = -9,
        InvalidParam = -10,
        InternalError = -11,
        UnImplemented = -12,
        /// <summary>
        /// Kept apart from NoError, since both stand as keys in the error text table.
        /// </summary>
        Success = 1,
    }
    public delegate void PlcStateEventHandle(object sender, DeviceDriver_BasicData.PlcStateEvetnArgs e);
    public delegate void DelegateClassHandle(object sender, DeviceDriver_BasicData.CustomeEvetnArgs e);
    public delegate string You_All_Never_Know(string[] args);
}

namespace OpcBasic
{
    /// <summary>
    /// 基础数据表结构
    /// </summary>
    public struct TagFormat
    {
        public string TagID;
        public string TagName;
        public string OpName;
        /// <summary>
        /// Kept as text, so the source codes are compared as strings, not numbers.
        /// </summary>
        public string DataSources;//0是OPC，1 PLC，2 HD
        
        public string IP;
        public string OpcIpPort;
        public string Group;
        public string MonitorInterval;
        public string DbName;
        public string StartAdr;//PLC起始地址
        public string TagDbAndStartAdr;//Tag+测点个数，二个不完全是相同的情况下
        public string TagDbAndStartAdrWrite;
        public string TagOPCAdrStr;

        public int Index;//代表offset
        public int Length;
        public int BitIndex;
        public int IndexBytes;//字节索引
        public int AbsAddrDiff;//绝对地址偏差
        public int TagTypeID;
        public string TagType;
        public int TagTypeCodeID;
        public Object TagValue;
        public Int32 IsMonitor;
        /// <summary>
        /// 毫秒精度到十位
        /// </summary>
        public string TimeStamp;
        /// <summary>
        /// 返回值
        /// </summary>
        public int Code;
        /// <summary>
        /// 消息
        /// </summary>
        public string Message;
        public string ShaftID;
        public string ItemName;
        public string Unit;
        public string TagValueUp;
        public string TagValueDown;
        public string TagValeNormal;
        public string IsGoodBad;
        public string TagOrderBy;//102及以上排序
        public string TagItemOrderBy;//102及以上排序
        public string IsSaveToSql;
        public string IsWebSocket;
        public Int32 IsFirstValue;//第一次读测点，忽略数据不执行通知
        public string TagProperty;//设备、过程数据，决定存入数据库的表
        public int TagKeepTime;//测点数据保存时间，单位秒，每隔几秒存入数据库
        public object TagValueBefore;//初始化是存入历史（curent）值
        public string TimeStampBefore;//同时间戳的上一个点的精度与自己一样
        public bool IsOnLine;
        public string Device_IP;
        public string Device_Type;
        public string Device_Enable;
        public string Highlight;//搜索高亮处理
    }

    public interface DriverInterface
    {
        /// <summary>
        /// The outer dictionary maps a string key to an inner dictionary of string-to-object
        /// entries; both levels are concurrent, so several threads can use them.
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<string, object>> GetDriverCache();
        event PlcStateEventHandle PlcStateEvent;

        /// <param name="IsDemoMesServer">模拟测试，不写PLC，自生成PLC数据和写入读取</param>
        bool LoadCache(DataTable dt_BasicData, DataTable dt_DeviceData, int IsDemoMesServer, int IsWriteMonitorLog);
        void StartServer(int delay);
        /// <summary>
        /// When the interval is left out, 6000 is used, and that default is fixed into each caller
        /// at compile time.
        /// </summary>
        void StopServer(int interval = 6000);
        bool CloseConn_Device();
        void InvokeTagData(DeviceDriver_BasicData.CustomeEvetnArgs e);
        event Action<Enum_LogType, string, string> E_WriteLog;
        void InvokeTagData(string tagID, object value);
        void First_TagMonitor();
        bool WritePLC_Bytes_Op(string opName, string startAddr, byte[] bytes);
        bool WritePLC_Bytes_Ip(string ip, string startAddr, byte[] bytes);
        bool WritePLC(string tagID, object value);
        bool ReadPLC(string tagID, out object value);
        bool ReadPLC_TF(string tagID, out TagFormat tf_r);

        bool ReadQualityDataList(string opNameTemp, out ConcurrentDictionary<string, object> value);
        bool ReadQualityDataList_SingleTag(string opNameTemp, out ConcurrentDictionary<string, object> value);
        bool ReadIpDataList(string ip, out ConcurrentDictionary<string, object> value);
        bool ReadIpDataList_SingleTag(string ip, out ConcurrentDictionary<string, object> value);
        bool ReadQualityDataList_Qd(string opNameTemp, out ConcurrentDictionary<string, object> value);
        bool ReadQualityDataList_Qd_SingleTag(string opNameTemp, out ConcurrentDictionary<string, object> value);
        bool ReadIpGroupDataList(string ip, string group, out ConcurrentDictionary<string, object> value);
        event DelegateClassHandle TagDataOnChange;

        /// <summary>
        /// The length is a ushort, so one call can ask for at most 65535 units.
        /// </summary>
        bool ReadStartAdrAndLength(string opName, string startAdrr, ushort length, out byte[] recPlcBuffer, out ConcurrentDictionary<string, object> value);
        bool ReadStartAdrAndLength_Op(string opName, string startAdrr, ushort length, out byte[] recPlcBuffer);
        bool ReadStartAdrAndLength_Ip(string ip, string startAdrr, ushort length, out byte[] recPlcBuffer);
        /// <summary>
        /// The dictionary is passed by ref, so the driver may fill it in place or swap in a new
        /// one, and the caller sees either.
        /// </summary>
        bool BufferTransformationTagBytes(string opName, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdOpTagTemp, out string errorMessage);
        bool CheckDeviceOnLine(string ip);
        List<DeviceDriver_BasicData.DeviceState> CheckDeviceOnLine();
    }
}
