/*
 * Builds and opens one driver object for a device, picking the driver from the device type that
 * IpSeekDeviceType reports for the address, and runs a polling loop for one address group.
 * CreateConn_Device reads the optional JSON settings once, passes the relevant strings to one
 * builder per protocol, and returns whatever object that builder hands back, or null. Each builder
 * starts from fixed defaults, lets any non-empty setting override them, then tries to connect and
 * returns the object only on success. Any failure is logged and becomes null. MonitorIpGroup reads
 * its group's tag layout from the shared DriverCache and calls ReadPLC_ByIpGroupStart repeatedly
 * until isExitApp is set.
 */
using HslCommunication.Profinet.Siemens;
using Newtonsoft.Json.Linq;
using OpcUaHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using OpcBasic;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// 网口通訊類
    /// </summary>
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// 按设备类型创建连接
        /// </summary>
        /// <param name="url"></param>
        /// <param name="paramPLC"></param>
        /// <returns></returns>
        public object CreateConn_Device(string url,string paramPLC)
        {
            // Calls that lock the same string object run one at a time; equal strings that are
            // separate objects do not block each other, because a lock goes by reference.
            lock (url)
            {
                // conn stays null when no type branch matches, when the matched branch does
                // nothing, when the builder returns null, or when anything throws below.
                object conn = null;
                string devicetype = IpSeekDeviceType(url);
                JObject jo = new JObject();
                // An empty paramPLC keeps an empty JObject, so every lookup below runs against an
                // object with no keys.
                if (paramPLC.Length > 0)
                {
                    jo = JObject.Parse(paramPLC);
                }
                // All settings are read up front as strings, whatever the device type; each
                // builder treats a zero-length value as "keep my default", so only the keys a
                // given protocol uses matter.
                string _port = GetJsonValue(jo, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22474));
                string _DataFormat = GetJsonValue(jo, "DataFormat");
                string _station = GetJsonValue(jo, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22486));
                string _BaudRate = GetJsonValue(jo, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22504));
                string _DataBits = GetJsonValue(jo, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22524));
                string _StopBits = GetJsonValue(jo, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22544));
                string _Parity = GetJsonValue(jo, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22564));
                try
                {
                    // The type is upper-cased once so that each branch compares against a single
                    // literal regardless of how the type was stored.
                    string typeUpper = devicetype.ToUpper();
                    //西门子 PLC
                    if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17680)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17692)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17714)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17726)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17738)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17752))
                    {
                        // Enum.Parse gets the original devicetype with ignoreCase true, so the
                        // casing of the stored name does not matter; a name that is not a
                        // SiemensPLCS member throws and lands in the catch below.
                        SiemensPLCS siemensPLCS = (SiemensPLCS)Enum.Parse(typeof(SiemensPLCS), devicetype, true);
                        conn = CreateConn_S7(siemensPLCS, url, _port);
                    }
                    //Omron Fins 命令
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19278)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19266))
                    {
                        // Two type strings share this builder; the two branches that follow use
                        // the ConLink FINS builders, one via ConnectServer with a computed value
                        // and one over UDP.
                        conn = CreateConn_Fins(url, _port, _station, _DataFormat);
                    }
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19290))
                    {
                        conn = CreateConn_Fins3(url, _port, _station, _DataFormat);
                    }
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19304))
                    {
                        conn = CreateConn_Fins2(url, _port, _station, _DataFormat);
                    }
                    //OMRON-Host-Link 命令
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19318))
                    {
                        // For this serial protocol the url is used as the serial port name, and
                        // the baud, data bits, stop bits and parity strings come from the JSON
                        // settings.
                        conn = CreateConn_OmronHostLink(url, _DataFormat, _BaudRate, _DataBits, _StopBits, _Parity);
                    }
                    //Melsec-MC 命令
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19336))
                    {
                        conn = CreateConn_MelsecMc(url, _port);
                    }
                    //Opc UA协议
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(11394)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(11408)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(11418))
                    {
                        // .Result blocks this thread, which still holds the lock, until the OPC UA
                        // connect finishes; a failure surfaces as an AggregateException that the
                        // catch below logs.
                        conn = CreateConn_OpcUa(url).Result;
                    }
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19344))
                    {
                        conn = CreateConn_ModbusTcp(url, _port, _station, _DataFormat);
                    }
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19366))
                    {
                    }
                    //Inovance TCP
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19382)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19390)
                        || typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19400))
                    {
                        // The type name is parsed case-insensitively into the library's
                        // InovanceSeries enum and passed on so the driver knows which series it
                        // talks to.
                        HslCommunication.Profinet.Inovance.InovanceSeries inovanceSeries = (HslCommunication.Profinet.Inovance.InovanceSeries)Enum.Parse(typeof(HslCommunication.Profinet.Inovance.InovanceSeries), devicetype, true);
                        conn = CreateConn_Inovance(inovanceSeries, url, _port, _DataFormat);
                    }
                    //KUKA
                    else if (typeUpper == T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19410))
                    {
                        conn = CreateConn_KUKA(url, _port);
                    }
                }
                catch (Exception eeee)
                {
                    // Only the exception message is logged; the method then falls through and
                    // returns the still-null conn.
                    MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22580) + eeee.Message);
                }
                return conn;
            }
        }
        /// <summary>
        /// S7系列PLC的通信类
        /// </summary>
        /// <param name="siemensPLCS"></param>
        /// <param name="ipAddress"></param>
        /// <param name="_Port"></param>
        /// <returns></returns>
        public SiemensS7Net CreateConn_S7(SiemensPLCS siemensPLCS, string ipAddress, string _Port)
        {
            // Every builder below follows one pattern: defaults, optional overrides from the
            // strings, connect, then return the object on success or null on failure; exceptions
            // are logged and also give null.
            try
            {
                SiemensS7Net tcpip = new SiemensS7Net(siemensPLCS, ipAddress);
                if (_Port.Length > 0)
                {
                    // A port text that is not an integer throws FormatException here, which the
                    // catch turns into a logged null.
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                // A failed connect returns null without writing a log entry; only exceptions are
                // logged.
                var result = tcpip.ConnectServer();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22626) + eeee.Message);
                return null;
            }
        }

        /// <summary>
        /// 欧姆龙PLC通信类
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="_Port">9600</param>
        /// <param name="_Station"></param>
        /// <param name="_DataFormat"></param>
        /// <returns></returns>
        public HslCommunication.Profinet.Omron.OmronFinsNet CreateConn_Fins(string ipAddress, string _Port, string _Station, string _DataFormat)
        {
            try
            {
                // Defaults are port 9600 and a 3000 receive timeout; a non-empty _Port replaces
                // the port.
                HslCommunication.Profinet.Omron.OmronFinsNet tcpip = new HslCommunication.Profinet.Omron.OmronFinsNet();
                tcpip.IpAddress = ipAddress;
                tcpip.Port = 9600;
                tcpip.ReceiveTimeOut = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                // DCBA is the byte order unless _DataFormat names another DataFormat member; the
                // name is matched ignoring case, and an unknown name throws ArgumentException into
                // the catch.
                tcpip.ByteTransform.DataFormat = HslCommunication.Core.DataFormat.DCBA;
                //根据实际场合进行转换即可
                if (_DataFormat.Length > 0)
                {
                    HslCommunication.Core.DataFormat _DF = (HslCommunication.Core.DataFormat)Enum.Parse(typeof(HslCommunication.Core.DataFormat), _DataFormat, true);
                    tcpip.ByteTransform.DataFormat = _DF;
                }
                // SA1 is always 0xC0, and DA2 is 0 unless a station is given; Convert.ToByte
                // throws OverflowException for a station above 255, ending in a logged null.
                tcpip.SA1 = 0xC0;
                tcpip.DA2 = 0x00;
                if (_Station.Length > 0)
                {
                    tcpip.DA2 = Convert.ToByte(_Station);
                }
                var result = tcpip.ConnectServer();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22664) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// 欧姆龙PLC通信类（FINS命令）
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="_Port">9600</param>
        /// <param name="_Station"></param>
        /// <param name="_DataFormat"></param>
        /// <returns></returns>
        public ConLink.Profinet.Omron.OmronFinsNet CreateConn_Fins3(string ipAddress, string _Port, string _Station, string _DataFormat)
        {
            try
            {
                // Same defaults and overrides as CreateConn_Fins, but on the ConLink FINS class,
                // and the connect call below gets an extra argument.
                ConLink.Profinet.Omron.OmronFinsNet tcpip = new ConLink.Profinet.Omron.OmronFinsNet();
                tcpip.IpAddress = ipAddress;
                tcpip.Port = 9600;
                tcpip.ReceiveTimeOut = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                tcpip.ByteTransform.DataFormat = ConLink.Core.DataFormat.DCBA;
                //根据实际场合进行转换即可
                if (_DataFormat.Length > 0)
                {
                    ConLink.Core.DataFormat _DF = (ConLink.Core.DataFormat)Enum.Parse(typeof(ConLink.Core.DataFormat), _DataFormat, true);
                    tcpip.ByteTransform.DataFormat = _DF;
                }
                tcpip.SA1 = 0xC0;
                tcpip.DA2 = 0x00;
                if (_Station.Length > 0)
                {
                    tcpip.DA2 = Convert.ToByte(_Station);
                }
                // The value is 34567 plus the last dotted part of the address: an address ending
                // in 10 gives 34577. An address with fewer than four dotted parts throws
                // IndexOutOfRangeException, and a non-numeric last part throws FormatException;
                // both end in a logged null.
                int port2 = 34567 + Convert.ToInt32( ipAddress.Split('.')[3]);
                // port2 is passed to ConnectServer separately from the Port property set above,
                // which still holds 9600 or the configured _Port.
                var result = tcpip.ConnectServer(port2);
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22664) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// 欧姆龙PLC通信类
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="_Port">9600</param>
        /// <param name="_Station"></param>
        /// <param name="_DataFormat"></param>
        /// <returns></returns>
        public ConLink.Profinet.Omron.OmronFinsUdp CreateConn_Fins2(string ipAddress, string _Port, string _Station, string _DataFormat)
        {
            try
            {
                // Configured like the TCP variants, with a 3000 receive timeout, but over UDP. No
                // connect call is made, so a returned object only means the settings were
                // accepted, not that the device answered.
                ConLink.Profinet.Omron.OmronFinsUdp tcpip = new ConLink.Profinet.Omron.OmronFinsUdp();
                tcpip.IpAddress = ipAddress;
                tcpip.Port = 9600;
                tcpip.ReceiveTimeout = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                tcpip.ByteTransform.DataFormat = ConLink.Core.DataFormat.DCBA;
                //根据实际场合进行转换即可
                if (_DataFormat.Length > 0)
                {
                    ConLink.Core.DataFormat _DF = (ConLink.Core.DataFormat)Enum.Parse(typeof(ConLink.Core.DataFormat), _DataFormat, true);
                    tcpip.ByteTransform.DataFormat = _DF;
                }
                tcpip.SA1 = 0xC0;
                tcpip.DA2 = 0x00;
                if (_Station.Length > 0)
                {
                    tcpip.DA2 = Convert.ToByte(_Station);
                }
                return tcpip;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22706) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// 欧姆龙HostLink-C模式通信类
        /// </summary>
        /// <param name="url"></param>
        /// <param name="_DataFormat"></param>
        /// <param name="_BaudRate"></param>
        /// <param name="_DataBits"></param>
        /// <param name="_StopBits"></param>
        /// <param name="_Parity"></param>
        /// <returns></returns>
        public HslCommunication.Profinet.Omron.OmronHostLink CreateConn_OmronHostLink(string url, string _DataFormat, string _BaudRate, string _DataBits, string _StopBits, string _Parity)
        {
            try
            {
                // UnitNumber, SID, DA2 and SA2 are fixed at zero; only the serial settings and the
                // byte order come from the caller.
                HslCommunication.Profinet.Omron.OmronHostLink tcpip = new HslCommunication.Profinet.Omron.OmronHostLink();

                tcpip.UnitNumber = 0x00; //固定为0x00
                tcpip.SID = 0x00;
                tcpip.DA2 = 0x00;
                tcpip.SA2 = 0x00;//和DCA地址对应，通常为0x00
                tcpip.ReceiveTimeout = 3000;
                // The action converts each serial setting from text: an empty or non-numeric baud
                // or data-bits value throws FormatException, and an unknown StopBits or Parity
                // name throws ArgumentException; if the action runs during this call, those
                // failures end in a logged null.
                tcpip.SerialPortInni(sp =>
                {
                    sp.PortName = url;
                    sp.BaudRate = Convert.ToInt32(_BaudRate);
                    sp.DataBits = Convert.ToInt32(_DataBits);
                    sp.StopBits = (StopBits)Enum.Parse(typeof(StopBits), _StopBits, true);
                    sp.Parity = (Parity)Enum.Parse(typeof(Parity), _Parity, true);
                });
                tcpip.ByteTransform.DataFormat = HslCommunication.Core.DataFormat.DCBA;
                //根据实际场合进行转换即可
                if (_DataFormat.Length > 0)
                {
                    HslCommunication.Core.DataFormat _DF = (HslCommunication.Core.DataFormat)Enum.Parse(typeof(HslCommunication.Core.DataFormat), _DataFormat, true);
                    tcpip.ByteTransform.DataFormat = _DF;
                }
                // Open opens the configured serial port; as with the TCP builders, only a
                // successful result is returned.
                var result = tcpip.Open();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22750) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// 三菱PLC的通讯类
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="_Port"></param>
        /// <returns></returns>
        public HslCommunication.Profinet.Melsec.MelsecMcNet CreateConn_MelsecMc(string ipAddress, string _Port)
        {
            try
            {
                // Defaults are port 6000 and a 3000 receive timeout; a non-empty _Port replaces
                // the port.
                HslCommunication.Profinet.Melsec.MelsecMcNet tcpip = new HslCommunication.Profinet.Melsec.MelsecMcNet();
                tcpip.IpAddress = ipAddress;
                tcpip.Port = 6000;
                tcpip.ReceiveTimeOut = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                // ConnectClose is called on the freshly built object before ConnectServer opens
                // the link.
                tcpip.ConnectClose();
                var result = tcpip.ConnectServer();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22810) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// Opc UA的通信类
        /// </summary>
        /// <param name="strConn">Opc UA主机链接</param>
        /// <returns></returns> 
        public async Task<OpcUaClient> CreateConn_OpcUa(string strConn)
        {
            
                // There is no try here, so a failed connect propagates to the awaiting caller
                // instead of becoming a logged null like the other builders.
                OpcUaClient OpcClient = new OpcUaClient();
                await OpcClient.ConnectServer(strConn);
                return OpcClient;
            
        }

        /// <summary>
        /// Builds a Modbus TCP client: port 502, station 1 and DCBA byte order by default, each
        /// replaceable by a non-empty setting, then connects and returns the client only on
        /// success.
        /// </summary>
        public HslCommunication.ModBus.ModbusTcpNet CreateConn_ModbusTcp(string ip, string _Port, string _Station, string _DataFormat)
        {
            try
            {
                // The constructor already gets 502 and station 1; the property assignments below
                // set the same defaults again before the overrides apply.
                HslCommunication.ModBus.ModbusTcpNet tcpip = new HslCommunication.ModBus.ModbusTcpNet(ip, 502, 0x01);
                tcpip.Port = 502;
                tcpip.ReceiveTimeOut = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                tcpip.DataFormat = HslCommunication.Core.DataFormat.DCBA;
                //根据实际场合进行转换即可
                if (_DataFormat.Length > 0)
                {
                    HslCommunication.Core.DataFormat _DF = (HslCommunication.Core.DataFormat)Enum.Parse(typeof(HslCommunication.Core.DataFormat), _DataFormat, true);
                    tcpip.DataFormat = _DF;
                }
                // A station above 255 makes Convert.ToByte throw OverflowException, which the
                // catch turns into a logged null.
                tcpip.Station = 0x01;
                if (_Station.Length > 0)
                {
                    tcpip.Station = Convert.ToByte(_Station);
                }
                var result = tcpip.ConnectServer();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22860) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// Builds an Inovance TCP client: port 502, a 3000 receive timeout and DCBA byte order by
        /// default, with the series taken from the parsed device type.
        /// </summary>
        public HslCommunication.Profinet.Inovance.InovanceTcpNet CreateConn_Inovance(HslCommunication.Profinet.Inovance.InovanceSeries t, string ipAddress, string _Port, string _DataFormat)
        {
            try
            {
                HslCommunication.Profinet.Inovance.InovanceTcpNet tcpip = new HslCommunication.Profinet.Inovance.InovanceTcpNet();
                tcpip.IpAddress = ipAddress;
                tcpip.Port = 502;
                tcpip.ReceiveTimeOut = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                tcpip.DataFormat = HslCommunication.Core.DataFormat.DCBA;
                //根据实际场合进行转换即可
                if (_DataFormat.Length > 0)
                {
                    HslCommunication.Core.DataFormat _DF = (HslCommunication.Core.DataFormat)Enum.Parse(typeof(HslCommunication.Core.DataFormat), _DataFormat, true);
                    tcpip.DataFormat = _DF;
                }
                // The series is set after the port and byte order and before ConnectServer, so the
                // connect runs with the chosen series.
                tcpip.Series = t;
                var result = tcpip.ConnectServer();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22912) + eeee.Message);
                return null;
            }
        }
        /// <summary>
        /// Builds a KUKA proxy client: port 7000 and a 3000 receive timeout by default, with only
        /// the port overridable.
        /// </summary>
        public HslCommunication.Robot.KUKA.KukaAvarProxyNet CreateConn_KUKA(string ipAddress, string _Port)
        {
            try
            {
                HslCommunication.Robot.KUKA.KukaAvarProxyNet tcpip = new HslCommunication.Robot.KUKA.KukaAvarProxyNet();
                tcpip.IpAddress = ipAddress;
                tcpip.Port = 7000;
                tcpip.ReceiveTimeOut = 3000;
                if (_Port.Length > 0)
                {
                    int port = Convert.ToInt32(_Port);
                    tcpip.Port = port;
                }
                var result = tcpip.ConnectServer();
                if (result.IsSuccess)
                {
                    return tcpip;
                }
                else
                    return null;
            }
            catch (Exception eeee)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(22962) + eeee.Message);
                return null;
            }
        }



        /// <summary>
        /// 监控ip的线程池方法
        /// </summary>
        /// <param name="state"></param>
        private void MonitorIpGroup(object state)
        {
            // state must be a List<string> holding the address at index 0 and the group name at
            // index 1; anything else throws here, outside any try.
            List<string> Rlist = (List<string>)state;
            string ip = Rlist[0];
            string groupname = Rlist[1];
            // The group settings sit at DriverCache → IpGroupMonitorList → address → group name. A
            // missing key throws KeyNotFoundException, and a stored value of the wrong type throws
            // InvalidCastException, before the loop starts.
            ConcurrentDictionary<string, Object> IpGroupMonitorDic = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, Object> grouplistDic = (ConcurrentDictionary<string, Object>)IpGroupMonitorDic[ip];
            ConcurrentDictionary<string, Object> groupDic = (ConcurrentDictionary<string, Object>)grouplistDic[groupname];
            // The tag addresses, their lengths and the format map are fetched once. Replacing
            // these cache entries later does not reach a loop that is already running, because it
            // keeps the objects it read here.
            string[] tagAdrList = (string[])groupDic[CacheType.TagAdrList];
            ushort[] tagAdrListLength = (ushort[])groupDic[CacheType.TagAdrListLength];
            ConcurrentDictionary<string, Object> tagAdrListTagFormatDic = (ConcurrentDictionary<string, Object>)groupDic[CacheType.TagAdrListTagFormat];
            int interval = 1000;
            interval = (int)groupDic[CacheType.GroupMonitorInterval];
            int isMonit = 0;
            // Only a group whose GroupIsMonitor flag is exactly 1 is polled; any other value
            // returns at once.
            isMonit = (int)groupDic[CacheType.GroupIsMonitor];
            if (isMonit == 1)
            {
                while (true)
                {
                    // The exit flag is checked once per cycle, so stopping can take up to one read
                    // plus one interval.
                    if (isExitApp == true)
                    {
                        break;
                    }
                    try
                    {
                        // A read that throws is logged with the full exception text and the loop
                        // carries on, so one bad read does not end monitoring of the group.
                        ReadPLC_ByIpGroupStart(ip, groupname, tagAdrList, tagAdrListLength, tagAdrListTagFormatDic);
                    }
                    catch (Exception eeee)
                    {
                        MesMonitorLog.WriteLog(Enum_LogType.Connect, T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(23004) + eeee);
                    }
                    // The pause follows the read, so each cycle takes the read time plus interval
                    // milliseconds: with an interval of 1000 and a 200 ms read, reads start about
                    // every 1200 ms.
                    Thread.Sleep(interval);
                }
            }
            else
                return;
        }
    }
}
