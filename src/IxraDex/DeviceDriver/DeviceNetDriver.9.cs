using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;
using OpcBasic;
using System.Collections.Concurrent;
using static IxraDex.DeviceDriver.DeviceBasicFunction;
using static IxraDex.DeviceDriver.OtherBasicFunction;
using System.Runtime.CompilerServices;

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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReadIpGroupDataList(string ip, string group, out ConcurrentDictionary<string, object> value)
        {
            // The method returns false and leaves value null whenever the device type matches no
            // case below.
            bool readFlag = false;
            value = null;

            // When QLSkP4e7g6 equals 1 the method returns true without looking up the device type,
            // so no device is contacted and the result of ReadPLC_ByIpGroup_SIM is ignored.
            if (QLSkP4e7g6 == 1)
            {
                ReadPLC_ByIpGroup_SIM(ip, group, out value);
                readFlag = true;
                return readFlag;
            }

            // The device type is chosen per IP, so one group name can be read through different
            // protocols depending on which controller it is bound to.
            string deviceType = IpSeekDeviceType(ip);
            switch (deviceType.ToUpper())
            {
                // These three types share the 4E reader. A new type that speaks the same frame
                // format can be added here as another label.
                case Mxcomponent3deviceType:
                case Mxcomponent4deviceType:
                case "Mitsubishi_X86_4E":
                    readFlag = ReadIpGroupDataList_4E(ip, group, out value);
                    break;
                case "BeckHoff_X86":
                    readFlag = ReadIpGroupDataList_X86_BecKoff(ip, group, out value);
                    break;
                case "权利文CT":
                    readFlag = ReadStartAdrAndLength_4E_QLWCT(ip, group, out value);
                    break;
                case "批量读设备":
                    readFlag = ReadStartAdrAndLength_BatchSocket(ip, group, out value);
                    break;
                case "Siemens_X86":
                    readFlag = ReadIpGroupDataList_X86_Siemems(ip, group, out value);
                    break;
                case "三菱DZJ":
                    readFlag = ReadStartAdrAndLength_DZJ_4E(ip, group, out value);
                    break;
                case "欧姆龙Modbus_Tcp":
                    readFlag = ReadIpGroupDataList_OMLMoldbus_TCP_Ip(ip, group, out value);
                    break;
                case "Mitsubishi_X86_4C":
                    readFlag = ReadIpGroupDataList_X86_MitSerial_4C(ip, group, out value);
                    break;

                case "兆易创新Gd32":
                    readFlag = ReadIpGroupDataList_X86_GD32(ip, group, out value);
                    break;
                case "斯沃瓶":
                    readFlag = ReadIpGroupDataList_X86_ScrewBottle(ip, group, out value);
                    break;
                // These three types share the 8E reader.
                case "三菱8E":
                case "OSS_7R":
                case "slmp_sw":
                    readFlag = ReadIpGroupDataList_8E(ip, group, out value);
                    break;
                case "KK_Robot":
                    readFlag = ReadIpGroupDataList_KK_Robot(ip, group, out value);
                    break;
            }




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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReadStartAdrAndLength(string opName, string startAdrr, ushort length, out byte[] recPlcBuffer, out ConcurrentDictionary<string, object> value)
        {
            // Both out parameters start as null, so a false return always comes with null outputs
            // unless the chosen reader assigns them.
            bool readFlag = false;
            recPlcBuffer = null;
            value = null;

            // In simulation only value is filled. recPlcBuffer stays null even though the method
            // returns true, so callers that use the buffer must handle null.
            if (QLSkP4e7g6 == 1)
            {
                ReadPLC_ByOp_SIM(opName, out value);
                readFlag = true;
                return readFlag;
            }

            /*通过OP去获取IP地址*/
            string ip = OpSeekIp(opName);
            /*通过IP获取在新版本中获取设备对应的数据格式*/
            string deviceType = IpSeekDeviceType(ip);

            switch (deviceType.ToUpper())
            {

                // This overload has readers only for the 4E, Beckhoff, CT, batch-socket and
                // Siemens types. Every other listed type falls through with false and null
                // outputs.
                case Mxcomponent3deviceType:
                case Mxcomponent4deviceType:
                case "Mitsubishi_X86_4E":
                    readFlag = ReadStartAdrAndLength_4E(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case "BeckHoff_X86":
                    readFlag = ReadStartAdrAndLength_X86_BeckHoff(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case "权利文CT":
                    readFlag = ReadStartAdrAndLength_4E_QLWCT(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case "批量读设备":
                    readFlag = ReadStartAdrAndLength_BatchSocket(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                case "Siemens_X86":
                    readFlag = ReadStartAdrAndLength_X86_SiemensPLC(opName, startAdrr, length, out recPlcBuffer, out value);
                    break;
                // These cases break without reading, so the method returns false for these types
                // just as for an unknown type.
                case "三菱DZJ":
                    break;
                case "欧姆龙Modbus_Tcp":
                    break;
                case "兆易创新Gd32":
                    break;
                case "斯沃瓶":
                    break;
                case "三菱8E":
                case "OSS_7R":
                case "slmp_sw":
                    break;
                case "KK_Robot":
                    break;
            }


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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReadStartAdrAndLength_Op(string opName, string startAdrr, ushort length, out byte[] recPlcBuffer)
        {
            // The result is raw bytes only. The conversion to 16-bit values named in the region
            // title is left to the caller.
            bool readFlag = false;
            recPlcBuffer = null;


            // In simulation the buffer comes from MakeSimulationBytes sized by length, and the
            // operation name is not resolved to an IP.
            if (QLSkP4e7g6 == 1)
            {
                recPlcBuffer = MakeSimulationBytes(length);
                readFlag = true;
                return readFlag;
            }

            /*通过OP去获取IP地址*/
            string ip = OpSeekIp(opName);
            /*通过IP获取在新版本中获取设备对应的数据格式*/
            string deviceType = IpSeekDeviceType(ip);

            // Unlike ReadStartAdrAndLength, this overload also reads from the DZJ type. It calls
            // the IP-based readers with the IP resolved from the operation.
            switch (deviceType.ToUpper())
            {

                case Mxcomponent3deviceType:
                case Mxcomponent4deviceType:
                case "Mitsubishi_X86_4E":
                    readFlag = ReadStartAdrAndLength_Ip_4E(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case "BeckHoff_X86":
                    readFlag = ReadStartAdrAndLength_Ip_X86_BeckHoff(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case "权利文CT":
                    readFlag = ReadStartAdrAndLength_Ip_4E_QLWCT(ip, startAdrr, length, out recPlcBuffer);
                    break;

                case "批量读设备":
                    readFlag = ReadStartAdrAndLength_Ip_BatchSocket(ip, startAdrr, length, out recPlcBuffer);
                    break;

                case "Siemens_X86":
                    readFlag =ReadStartAdrAndLength_Ip_X86_SiemensPLC(ip, startAdrr, length, out recPlcBuffer);    
                    break;
                case "三菱DZJ":
                    readFlag = ReadStartAdrAndLength_Ip_DZJ_4E(ip, startAdrr, length, out recPlcBuffer);
                    break;
                // These types have no byte reader here, so the call returns false with a null
                // buffer.
                case "欧姆龙Modbus_Tcp":
                    break;
                case "兆易创新Gd32":
                    break;

                case "斯沃瓶":
                    break;

                case "三菱8E":
                case "OSS_7R":
                case "slmp_sw":
                    break;
                case "KK_Robot":
                    break;
            }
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReadStartAdrAndLength_Ip(string ip, string startAdrr, ushort length, out byte[] recPlcBuffer)
        {
            // This method runs the same dispatch as ReadStartAdrAndLength_Op, but the caller
            // supplies the IP directly, so no operation lookup happens. Keep the two case lists in
            // step when adding a device type.
            bool readFlag = false;
            recPlcBuffer = null;


            // The simulation path returns true before the IP is used, so an unknown or unreachable
            // IP still yields generated data.
            if (QLSkP4e7g6 == 1)
            {
                recPlcBuffer = MakeSimulationBytes(length);
                readFlag = true;
                return readFlag;
            }

            /*通过IP获取在新版本中获取设备对应的数据格式*/
            string deviceType = IpSeekDeviceType(ip);

            switch (deviceType.ToUpper())
            {

                case Mxcomponent3deviceType:
                case Mxcomponent4deviceType:
                case "Mitsubishi_X86_4E":
                    readFlag = ReadStartAdrAndLength_Ip_4E(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case "BeckHoff_X86":
                    readFlag = ReadStartAdrAndLength_Ip_X86_BeckHoff(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case "权利文CT":
                    readFlag = ReadStartAdrAndLength_Ip_4E_QLWCT(ip, startAdrr, length, out recPlcBuffer);
                    break;

                case "批量读设备":
                    readFlag = ReadStartAdrAndLength_Ip_BatchSocket(ip, startAdrr, length, out recPlcBuffer);
                    break;

                case "Siemens_X86":
                    readFlag =ReadStartAdrAndLength_Ip_X86_SiemensPLC(ip, startAdrr, length, out recPlcBuffer);
                    break;
                case "三菱DZJ":
                    readFlag = ReadStartAdrAndLength_Ip_DZJ_4E(ip, startAdrr, length, out recPlcBuffer);
                    break;
                // These types return false with a null buffer because no reader is wired for them.
                case "欧姆龙Modbus_Tcp":
                    break;
                case "兆易创新Gd32":
                    break;

                case "斯沃瓶":
                    break;
                case "三菱8E":
                case "OSS_7R":
                case "slmp_sw":
                    break;
                case "KK_Robot":
                    break;
            }
            return readFlag;
        }
        #endregion
    }
}
