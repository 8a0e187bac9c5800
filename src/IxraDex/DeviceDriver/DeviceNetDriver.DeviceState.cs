/*
 * Probes registered devices for reachability, reports their online state and closes their
 * connections, as part of the driver class. CheckDeviceOnLine(ip) looks up the device type and
 * connection held for an IP and performs one small read, counting a successful read as online. An
 * optional per-IP override of the probe address and data format comes from cd_Ip_OnLineTag. The
 * parameterless CheckDeviceOnLine walks every IP in the cached connection list and gathers one
 * DeviceState per IP. CloseConn_Device walks the same list and hands each connection object to
 * DisposeISDconnObj, which picks the close call from the object's runtime type name.
 */
using HslCommunication.ModBus;
using Newtonsoft.Json.Linq;
using Opc.Ua;
using OpcBasic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// Returns whether one IP answers a probe read. Only the success of the read counts, and
        /// the value read is ignored. An IP whose device type matches no case yields false, and so
        /// does one whose connection is missing or of another class.
        /// </summary>
        public bool CheckDeviceOnLine(string ip)
        {
            bool isOnLine = false;
            //没有添加的IP，肯定是不在线
            if (IpExist(ip) == false)
            {
                return isOnLine;
            }

            // When currentReadType equals 1, every registered IP reports online without any read being
            // sent to the device.
            if (currentReadType == 1)
            {
                return isOnLine = true;
            }

            // Both values stay empty unless the IP has an entry in cd_Ip_OnLineTag. Empty means
            // each case uses its built-in address and, where a format applies, a 16-bit read.
            string special_TagKey = "";
            string sqlTagFormat = "";
            //此键或者NodeID;
            if (cd_Ip_OnLineTag.ContainsKey(ip))
            {
                var tagsKey = cd_Ip_OnLineTag[ip];
                if (tagsKey.Length > 0)
                {
                    // The entry has the form address^format. For example, "X^w.bool" gives
                    // special_TagKey "X" and sqlTagFormat "W.BOOL", while "X" alone sets only the
                    // key and leaves the format empty. Text after a second '^' is ignored.
                    var strs = tagsKey.Split('^');
                    if (strs.Length > 0)
                    {
                        special_TagKey = strs[0];
                    }

                    if (strs.Length > 1)
                    {
                        sqlTagFormat = strs[1].ToUpper();
                    }
                }
            }

            var deviceType = IpSeekDeviceType(ip);
            // Matching is case-insensitive because the stored type is uppercased before it is
            // compared with the uppercase labels.
            switch (deviceType.ToUpper())
            {
                // S7NET, FINSNET, NFINS_FINSNET, NFINS_FINSUDP, HOSTLINK, MC and KUKA_AVAR probe a
                // fixed address and ignore special_TagKey and sqlTagFormat.
                case "S7NET":
                {
                    var ADR_Normal = "I0.0";
                    // The as cast gives null when no connection is stored or its class differs
                    // from the one this type name implies, and that ends the check as offline.
                    var objNet = IpSeekConn(ip) as HslCommunication.Profinet.Siemens.SiemensS7Net;
                    if (objNet == null) return isOnLine;
                    isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;

                    break;
                }

                case "FINSNET":
                {
                    var ADR_Normal = "CIO0.1";
                    var objNet = IpSeekConn(ip) as HslCommunication.Profinet.Omron.OmronFinsNet;
                    if (objNet == null) return isOnLine;
                    isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;
                    break;
                }

                case "NFINS_FINSNET":
                {
                    var ADR_Normal = "CIO0.1";
                    var objNet = IpSeekConn(ip) as ConLink.Profinet.Omron.OmronFinsNet;
                    if (objNet == null) return isOnLine;
                    isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;
                    break;
                }

                case "NFINS_FINSUDP":
                {
                    var ADR_Normal = "CIO0.1";
                    var objNet = IpSeekConn(ip) as ConLink.Profinet.Omron.OmronFinsUdp;
                    if (objNet == null) return isOnLine;
                    isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;
                    break;
                }

                case "HOSTLINK":
                {
                    var ADR_Normal = "CIO0.1";
                    var objNet = IpSeekConn(ip) as HslCommunication.Profinet.Omron.OmronHostLink;
                    if (objNet == null) return isOnLine;
                    isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;
                    break;
                }

                case "MC":
                {
                    var ADR_Normal = "M0";
                    var objNet = IpSeekConn(ip) as HslCommunication.Profinet.Melsec.MelsecMcNet;
                    if (objNet == null) return isOnLine;
                    isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;
                    break;
                }

                case "OPCUA":
                {
                    //检查是否在线，服务器可能随时网线掉了
                    var objNet = IpSeekConn(ip) as OpcUaHelper.OpcUaClient;
                    if (objNet == null) return isOnLine;
                    // The probe node defaults to the TagOPCAdrStr of whichever entry the
                    // concurrent dictionary enumerates first, which is not a fixed order.
                    // special_TagKey, when set, replaces it.
                    var getTags = DriverCache[CacheType.Cache_IpSeekList][ip] as ConcurrentDictionary<string, object>;
                    var sqlTags =
                        getTags[CacheType.TagAdrListTagFormat] as ConcurrentDictionary<string, object>;
                    string ADR_Normal = "";
                    foreach (var kv in sqlTags)
                    {
                        ADR_Normal = ((TagFormat) kv.Value).TagOPCAdrStr;
                        break;
                    }

                    if (special_TagKey.Length > 0)
                    {
                        ADR_Normal = special_TagKey;
                    }

                    var opcUa_statuscode = objNet.ReadNode(new NodeId(ADR_Normal)).StatusCode;
                    // Online here means the read's status code is Good, not merely that the call
                    // returned.
                    isOnLine = Opc.Ua.StatusCode.IsGood(opcUa_statuscode);
                    break;
                }

                case "MODBUSTCP":
                {
                    // A fixed default register address is used unless special_TagKey overrides it.
                    var ADR_Normal = "1001";
                    if (special_TagKey.Length > 0)
                    {
                        ADR_Normal = special_TagKey;
                    }

                    var objNet = IpSeekConn(ip) as ModbusTcpNet;
                    if (objNet == null) return isOnLine;
                    // The format chooses the read width. W.BOOL reads a coil and W.LONG a 32-bit
                    // value. W.SHORT, any other text or an empty format reads a 16-bit value.
                    switch (sqlTagFormat)
                    {
                        case "W.BOOL":
                        {
                            isOnLine = objNet.ReadCoil(ADR_Normal).IsSuccess;
                            break;
                        }

                        case "W.SHORT":
                        {
                            isOnLine = objNet.ReadInt16(ADR_Normal).IsSuccess;
                            break;
                        }

                        case "W.LONG":
                        {
                            isOnLine = objNet.ReadInt32(ADR_Normal).IsSuccess;
                            break;
                        }

                        default:
                        {
                            isOnLine = objNet.ReadInt16(ADR_Normal).IsSuccess;
                            break;
                        }
                    }

                    break;
                }

                case "S7_MODBUSTCP":
                {
                    // This type uses no connection object. It takes the first enumerated tag key,
                    // or special_TagKey when set, and delegates to TryCheckTagOnline, discarding
                    // the TagFormat it outputs.
                    var getTags = DriverCache[CacheType.Cache_IpSeekList][ip] as ConcurrentDictionary<string, object>;
                    var sqlTags = getTags[CacheType.TagAdrListTagFormat] as ConcurrentDictionary<string, object>;
                    string ADR_Normal = "";
                    foreach (var kv in sqlTags)
                    {
                        ADR_Normal = kv.Key.ToString();
                        break;
                    }

                    if (special_TagKey.Length > 0)
                    {
                        ADR_Normal = special_TagKey;
                    }

                    TagFormat tf;
                    isOnLine = TryCheckTagOnline(ADR_Normal, out tf);
                    break;
                }

                case "INOVANCE_TCP":
                {
                    var ADR_Normal = "CIO0.1";
                    if (special_TagKey.Length > 0)
                    {
                        ADR_Normal = special_TagKey;
                    }

                    var objNet = IpSeekConn(ip) as HslCommunication.Profinet.Inovance.InovanceTcpNet;
                    if (objNet == null) return isOnLine;
                    // Unlike MODBUSTCP there is no W.LONG case, so that format falls through to
                    // the 16-bit read.
                    switch (sqlTagFormat)
                    {
                        case "W.BOOL":
                        {
                            isOnLine = objNet.ReadBool(ADR_Normal).IsSuccess;
                            break;
                        }

                        case "W.SHORT":
                        {
                            isOnLine = objNet.ReadInt16(ADR_Normal).IsSuccess;
                            break;
                        }

                        default:
                        {
                            isOnLine = objNet.ReadInt16(ADR_Normal).IsSuccess;
                            break;
                        }
                    }

                    break;
                }

                case "KUKA_AVAR":
                {
                    var ADR_Normal = "$NOT_RDY_REAL";
                    var objNet = IpSeekConn(ip) as HslCommunication.Robot.KUKA.KukaAvarProxyNet;
                    if (objNet == null) return isOnLine;
                    // The probe reads a fixed variable name as a string, and only the success of
                    // that read counts.
                    isOnLine = objNet.ReadString(ADR_Normal).IsSuccess;
                    break;
                }
            }

            return isOnLine;
        }

        //获取设备在线状态
        public List<DeviceDriver_BasicData.DeviceState> CheckDeviceOnLine()
        {
            // Builds one entry per IP in the cached connection list, in the dictionary's
            // enumeration order.
            List<DeviceDriver_BasicData.DeviceState> deviceStates = new List<DeviceDriver_BasicData.DeviceState>();
            try
            {
                var getDevice = DriverCache[CacheType.Cache_Device] as ConcurrentDictionary<string, object>;
                var getIpConns = getDevice[CacheType.IpConnList] as ConcurrentDictionary<string, object>;
                foreach (var item in getIpConns)
                {
                    var ip = item.Key.ToString();
                    // The device type is looked up before the probe, so an entry still carries it
                    // when the probe throws.
                    var deviceType = IpSeekDeviceType(ip);
                    // A device whose check throws is listed offline, and the loop goes on.
                    var isOnLine = false;
                    try { isOnLine = CheckDeviceOnLine(ip); }
                    catch (Exception ex) { MesMonitorLog.WriteLog(Enum_LogType.Alarm, "设备状态", "获取设备在线状态出现异常," + ip + "," + ex.Message); }
                    deviceStates.Add(new DeviceDriver_BasicData.DeviceState()
                    {
                        IP = ip, DeviceType = deviceType, OnLine = isOnLine
                    });
                }
            }
            catch (Exception ex)
            {
                // If reading the cache throws, the entries built so far are kept. One extra entry
                // with an empty IP and the exception message in DeviceType marks the failure, so
                // callers can tell it apart by its empty IP.
                deviceStates.Add(new DeviceDriver_BasicData.DeviceState()
                {
                    IP = "", DeviceType = ex.Message, OnLine = false
                });
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "设备状态", "获取设备在线状态出现异常," + ex.Message);
            }

            return deviceStates;
        }


        /// <summary>
        /// Closes one connection object, choosing the call by the object's short runtime type name.
        /// Null objects and unrecognised types are ignored. Locking on the object itself makes the
        /// close wait for any other code holding a lock on the same connection.
        /// </summary>
        private void DisposeISDconnObj(object obj)
        {
            if (obj == null)
            {
                return;
            }
            lock (obj)
            {
                var deviceType = obj.GetType().Name;
                switch (deviceType)
                {
                    case "SiemensS7Net":
                    {
                        ((HslCommunication.Profinet.Siemens.SiemensS7Net) obj).ConnectClose();
                        break;
                    }

                    // Two different classes share the short name OmronFinsNet, so both casts are
                    // tried. The cast that doesn't match throws an InvalidCastException, which the
                    // empty catch swallows.
                    case "OmronFinsNet":
                    {
                        try
                        {
                            ((HslCommunication.Profinet.Omron.OmronFinsNet) obj).ConnectClose();
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            ((ConLink.Profinet.Omron.OmronFinsNet) obj).ConnectClose();
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    }

                    case "OmronFinsUdp":
                    {
                        // OmronFinsUdp connections are matched, but nothing is called on them.
                        break;
                    }

                    case "OmronHostLink":
                    {
                        ((HslCommunication.Profinet.Omron.OmronHostLink) obj).Close();
                        break;
                    }

                    case "MelsecMcNet":
                    {
                        ((HslCommunication.Profinet.Melsec.MelsecMcNet) obj).ConnectClose();
                        break;
                    }

                    case "ModbusTcpNet":
                    {
                        ((HslCommunication.ModBus.ModbusTcpNet) obj).ConnectClose();
                        break;
                    }

                    case "OpcUaClient":
                    {
                        ((OpcUaHelper.OpcUaClient) obj).Disconnect();
                        break;
                    }

                    case "InovanceTcpNet":
                    {
                        ((HslCommunication.Profinet.Inovance.InovanceTcpNet) obj).ConnectClose();
                        break;
                    }
                    case "KukaAvarProxyNet":
                    {
                        ((HslCommunication.Robot.KUKA.KukaAvarProxyNet) obj).ConnectClose();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes every cached connection and returns true only if the whole loop finishes. An
        /// exception from any close stops the loop, so later connections are not closed by this
        /// call, and false is returned after logging. Entries stay in the cache either way.
        /// </summary>
        public bool CloseConn_Device()
        {
            var isSucc = false;
            try
            {
                var getDevice = DriverCache[CacheType.Cache_Device] as ConcurrentDictionary<string, object>;
                var getIpConns = getDevice[CacheType.IpConnList] as ConcurrentDictionary<string, object>;
                foreach (var item in getIpConns)
                {
                    // Waits 10 ms before each close, so closing n connections takes at least n×10
                    // ms.
                    Thread.Sleep(10);
                    var obj_Conn = item.Value;
                    DisposeISDconnObj(obj_Conn);
                }

                isSucc = true;
            }
            catch (Exception ex)
            {
                isSucc = false;
                MesMonitorLog.WriteLog(Enum_LogType.Connect, "设备状态", "关闭与设备的连接出现异常," + ex.Message);
            }

            return isSucc;
        }


        /// <summary>
        /// Returns the text of the token under str_TagKey, or an empty string when the object has
        /// no such property. jo must not be null, since it is indexed directly.
        /// </summary>
        private string GetJsonValue(JObject jo, string str_TagKey)
        {
            var str_CntAdr = "";
            if (jo[str_TagKey] != null)
            {
                str_CntAdr = jo[str_TagKey].ToString();
            }

            return str_CntAdr;
        }
    }
}
