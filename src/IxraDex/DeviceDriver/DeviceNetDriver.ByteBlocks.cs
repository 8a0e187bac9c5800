/*
 * Reads PLC data by routing each request to a reader chosen from the device type found for an IP
 * address, or for an operation name that is first resolved to its IP. Every read method checks
 * currentReadType before any lookup: when it is 1, it fills its outputs with simulated data and
 * reports success; otherwise it upper-cases the device type and switches on the DriverText
 * constants. Types without a case leave the flag false and the outputs null.
 * ReadStartAdrAndLength_Op reuses ReadStartAdrAndLength_Ip, and BufferTransformationTagBytes
 * splits such a raw block into tag values with BufferSplit's converter for the same family.
 */
using OpcBasic;
using System.Collections.Concurrent;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        

        #region 通过IP地址获取PLC
        /// <summary>
        /// 通过IP和Group读取设备的数据
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="group"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ReadIpGroupDataList(string ip, string group, out ConcurrentDictionary<string, object> value)
        {
            // Stays false when the device type matches none of the cases below, so an unknown type
            // returns false with value still null.
            bool readFlag = false;
            value = null;

            // When currentReadType equals 1 the method returns true without looking up the device type,
            // so no device is contacted and the result of ReadPLC_ByIpGroup_SIM is ignored.
            if (currentReadType == 1)
            {
                ReadPLC_ByIpGroup_SIM(ip, group, out value);
                readFlag = true;
                return readFlag;
            }

            // IpSeekDeviceType must not return null here, since ToUpper is called on its result
            // before any case is tested.
            string deviceType = IpSeekDeviceType(ip);
            // Case labels are compared exactly with the upper-cased type, so a DriverText constant
            // holding lower-case letters could never be matched.
            switch (deviceType.ToUpper())
            {
                case DriverText.SIEMENS_TCP:
                case DriverText.SIEMENS_TCP_200:
                case DriverText.SIEMENS_TCP_300:
                case DriverText.SIEMENS_TCP_400:
                case DriverText.SIEMENS_TCP_1200:
                case DriverText.SIEMENS_TCP_1500:
                    // All six Siemens variants share one group reader; likewise, the three OPC UA
                    // types and the three Inovance types below each share one reader.
                    readFlag = ReadIpGroupMonitorList(ip, group, out value);
                    break;
                case DriverText.FINSNET:
                    readFlag = ReadIpGroupMonitor_Fins(ip, group, out value);
                    break;
                case DriverText.FINSNET_CJ2M:
                    readFlag = ReadPlcIpGroupTag_Omron(ip, group, out value);
                    break;
                case DriverText.NFINS_FINSNET:
                    readFlag = ReadTagList_IpGroupMonitorList(ip, group, out value);
                    break;
                case DriverText.NFINS_FINSUDP:
                    readFlag = ReadTagList_IpGroupMonitorList2(ip, group, out value);
                    break;
                case DriverText.HOSTLINK:
                    readFlag = ReadIpGroupMonitor(ip, group, out value);
                    break;
                case DriverText.MC:
                    readFlag = ReadPlcIpGroupTag(ip, group, out value);
                    break;
                case DriverText.ModbusTcp:
                    readFlag = IpSeekGroupMonitorTagAdrList_CacheRead(ip, group, out value);
                    break;
                case DriverText.S7_MODBUSTCP:
                    readFlag = ReadMonitorGroupData_WebApi(ip, group, out value);
                    break;
                case DriverText.OPCUA:
                case DriverText.OPCUA_TCP:
                case DriverText.OPCUA_HTTPS:
                    readFlag = GetGroupAllTagList(ip, group, out value);
                    break;
                case DriverText.INOVANCE_TCP:
                case DriverText.INOVANCE_TCP_AM:
                case DriverText.INOVANCE_TCP_H:
                    readFlag = Gzg_Card_ReadIpDataList_Single(ip, group, out value);
                    break;
                case DriverText.KUKA_AVAR:
                    readFlag = ReadPLC_WithCache_Default_IgnoreOffLine(ip, group, out value);
                    break;
            }




            // Returns the chosen reader's flag unchanged; value is whatever that reader put out,
            // and nothing here checks it.
            return readFlag;
        }
        #endregion

        #region 通过起始偏移地址以及长度获取Byte[]

        /// <summary>
        /// 读取PLC的数据
        /// </summary>
        /// <param name="opName">操作名称/20210911修改</param>
        /// <param name="startAdrr">起始地址</param>
        /// <param name="length">长度</param>
        /// <param name="recPlcBuffer">读取到的PLCbtye[]</param>
        /// <returns></returns>
        public bool ReadStartAdrAndLength(string opName, string startAdrr, ushort length, out byte[] recPlcBuffer, out ConcurrentDictionary<string, object> value)
        {
            // Both outputs start null, so a device type with no case in this method, such as MC or
            // ModbusTcp, returns false with a null buffer and a null dictionary.
            bool readFlag = false;
            recPlcBuffer = null;
            value = null;

            // In simulation, startAdrr and length are not used and the operation's tag values come
            // from ReadPLC_ByOp_SIM. recPlcBuffer stays null even though true is returned, so
            // callers in this mode must not rely on the buffer.
            if (currentReadType == 1)
            {
                ReadPLC_ByOp_SIM(opName, out value);
                readFlag = true;
                return readFlag;
            }

            /*通过OP去获取IP地址*/
            string ip = OpSeekIp(opName);
            /*通过IP获取在新版本中获取设备对应的数据格式*/
            string deviceType = IpSeekDeviceType(ip);

            // Only the Siemens and FINS families have block readers in this method; HostLink, MC,
            // ModbusTcp, OPC UA, Inovance and KUKA fall through to false.
            switch (deviceType.ToUpper())
            {
                case DriverText.SIEMENS_TCP:
                case DriverText.SIEMENS_TCP_200:
                case DriverText.SIEMENS_TCP_300:
                case DriverText.SIEMENS_TCP_400:
                case DriverText.SIEMENS_TCP_1200:
                case DriverText.SIEMENS_TCP_1500:
                    // This ReadPLC overload takes the operation name and also fills the tag
                    // dictionary, unlike the IP overload called in ReadStartAdrAndLength_Ip.
                    readFlag = ReadPLC(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case DriverText.FINSNET:
                    readFlag = ReadOpBlock_Fins(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case DriverText.FINSNET_CJ2M:
                    readFlag = ReadFinsGroupByOp(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case DriverText.NFINS_FINSNET:
                    readFlag = ReadByte_StartAdr(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case DriverText.NFINS_FINSUDP:
                    readFlag = ReadByte_StartAdr_Udp(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
            }


            // True only if the matched reader reported success.
            return readFlag;
        }
        #endregion
        #region 读取PLC的byte数据转换为Ushort16位保存5Hg/

        /// <summary>
        /// 读取PLC的byte[]数据并转换为Ushort[]格式
        /// </summary>
        /// <param name="opName">操作名称/20210911修改</param>
        /// <param name="startAdrr">起始地址</param>
        /// <param name="length">长度16位</param>
        /// <param name="recPlcBuffer">byte[]</param>
        /// <returns>读取失败或成功</returns>
        public bool ReadStartAdrAndLength_Op(string opName, string startAdrr, ushort length, out byte[] recPlcBuffer)
        {
            bool readFlag = false;
            recPlcBuffer = null;


            // The early return skips OpSeekIp. ReadStartAdrAndLength_Ip would take its own
            // simulation branch anyway, so only the operation lookup is avoided.
            if (currentReadType == 1)
            {
                // The simulated buffer is built from length alone and startAdrr is not used; this
                // method produces no tag dictionary in any mode.
                recPlcBuffer = MakeSimulationBytes(length);
                readFlag = true;
                return readFlag;
            }

            /*通过OP去获取IP地址*/
            string ip = OpSeekIp(opName);

            // Unlike ReadStartAdrAndLength, this overload also reads from the HostLink type: it
            // runs the IP-based dispatch with the IP resolved from the operation.
            readFlag = ReadStartAdrAndLength_Ip(ip, startAdrr, length, out recPlcBuffer);
            // The flag and buffer come straight from the IP dispatch, including false with a null
            // buffer for a type that dispatch has no case for.
            return readFlag;

        }
        #endregion

        #region 载入序列化PLC IP

        /// <summary>
        /// 根据IP获取PLC的byte[]数据
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="startAdrr">起始地址</param>
        /// <param name="length">长度</param>
        /// <param name="recPlcBuffer">返回的PLC数据</param>
        /// <returns></returns>
        public bool ReadStartAdrAndLength_Ip(string ip, string startAdrr, ushort length, out byte[] recPlcBuffer)
        {
            // ReadStartAdrAndLength_Op resolves its operation to an IP and comes here; this
            // method takes the IP directly, so no operation lookup happens.
            bool readFlag = false;
            // Null until a matched reader sets it, so an unmatched type returns false with a null
            // buffer.
            recPlcBuffer = null;


            if (currentReadType == 1)
            {
                // Built the same way as in ReadStartAdrAndLength_Op, so a simulated request by IP
                // or by operation yields the same kind of buffer.
                recPlcBuffer = MakeSimulationBytes(length);
                readFlag = true;
                return readFlag;
            }

            /*通过IP获取在新版本中获取设备对应的数据格式*/
            string deviceType = IpSeekDeviceType(ip);

            // Matches the byte-block families of ReadStartAdrAndLength plus HostLink; for MC,
            // ModbusTcp, OPC UA, Inovance or KUKA, the method returns false with recPlcBuffer
            // null.
            switch (deviceType.ToUpper())
            {
                case DriverText.SIEMENS_TCP:
                case DriverText.SIEMENS_TCP_200:
                case DriverText.SIEMENS_TCP_300:
                case DriverText.SIEMENS_TCP_400:
                case DriverText.SIEMENS_TCP_1200:
                case DriverText.SIEMENS_TCP_1500:
                    readFlag = ReadPLC(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case DriverText.FINSNET:
                    readFlag = ReadBytes_Fins(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case DriverText.FINSNET_CJ2M:
                    readFlag = ReadFinsByIp(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case DriverText.NFINS_FINSNET:
                    readFlag = ReadBytes_Fins3(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case DriverText.NFINS_FINSUDP:
                    readFlag = ReadBytes_Fins2(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case DriverText.HOSTLINK:
                    // HostLink blocks read here are later split by SplitBufferToTags with the same
                    // converter as CJ2M.
                    readFlag = ReadHostLinkByIp(ip, startAdrr, length, out recPlcBuffer);
                    break;
            }
            return readFlag;
        }
        #endregion

        #region 按设备类型把byte[]拆分为Tag值
        /// <summary>
        /// Splits a raw block, as ReadStartAdrAndLength_Op gives it, into the tags of the
        /// dictionary with the converter of the operation's device family.
        /// </summary>
        public bool BufferTransformationTagBytes(string opName, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdOpTagTemp, out string errorMessage)
        {
            // The device type is looked up again from the operation's IP. The split therefore uses
            // the family that was chosen when the block was read through ReadStartAdrAndLength_Op,
            // as long as both lookups give the same type. The result and errorMessage come from
            // the converter.
            return SplitBufferToTags(IpSeekDeviceType(OpSeekIp(opName)), recPlcBuffer, ref cdOpTagTemp, out errorMessage);
        }

        /// <summary>
        /// The split of BufferTransformationTagBytes for a device type: BufferSplit's converter
        /// of its family; false for a family without one.
        /// </summary>
        private static bool SplitBufferToTags(string deviceType, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdOpTagTemp, out string errorMessage)
        {
            // Reset first so that the default branch, which calls no converter, returns false with
            // an empty message.
            errorMessage = "";
            // The upper-cased type picks the case, but each converter receives deviceType as it
            // was passed in, not upper-cased.
            switch (deviceType.ToUpper())
            {
                case DriverText.SIEMENS_TCP:
                case DriverText.SIEMENS_TCP_200:
                case DriverText.SIEMENS_TCP_300:
                case DriverText.SIEMENS_TCP_400:
                case DriverText.SIEMENS_TCP_1200:
                case DriverText.SIEMENS_TCP_1500:
                    return BufferSplit.BufferToCD_Siemens(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.FINSNET:
                    return BufferSplit.BufferToCD_Fins(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.FINSNET_CJ2M:
                case DriverText.HOSTLINK:
                    // CJ2M and HostLink blocks share one converter.
                    return BufferSplit.BufferToCD_CJ2M(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.NFINS_FINSNET:
                    return BufferSplit.BufferToCD_Fins3(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.NFINS_FINSUDP:
                    return BufferSplit.BufferToCD_Fins2(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                // Converters exist for MC, ModbusTcp, S7_MODBUSTCP, Inovance and KUKA, although
                // the byte-block readers in this file return no buffer for those types.
                case DriverText.MC:
                    return BufferSplit.BufferToCD_Melsec(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.ModbusTcp:
                    return BufferSplit.BufferToCD_MudbusTcp(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.S7_MODBUSTCP:
                    return BufferSplit.BufferToCD_WebApi(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.INOVANCE_TCP:
                case DriverText.INOVANCE_TCP_AM:
                case DriverText.INOVANCE_TCP_H:
                    return BufferSplit.BufferToCD_Inovance(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                case DriverText.KUKA_AVAR:
                    return BufferSplit.BufferToCD_KUKA(deviceType, recPlcBuffer, ref cdOpTagTemp, out errorMessage);
                // OPC UA types and any unknown type reach here: no converter runs, so nothing is
                // written to cdOpTagTemp, and false is returned.
                default:
                    return false;
            }
        }
        #endregion
    }
}
