using OpcBasic;
using System.Collections.Concurrent;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Members that several device families of DeviceNetDriver share.
    /// </summary>
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// 1 turns on alarm logging of failed reads (LoadCache's IsWriteMonitorLog).
        /// </summary>
        int isWriteMonitorLog = 0;

        /// <summary>Log name of the read and write errors of the Omron and Melsec families.</summary>
        private const string strLogName_ERR = "DeviceNetDriver_ERR";

        /// <summary>
        /// Probes a device through one of its tags: true when the tag reads without error.
        /// </summary>
        private bool TryCheckTagOnline(string tagID, out TagFormat tf)
        {
            return ReadPLC_TF(tagID, out tf) && tf.Code == 0;
        }

        /// <summary>
        /// Reads a group as one block, from its start address over its length, and splits the
        /// block into the group's tags with the converter of the device's family. On a failed
        /// read the dictionary is left as it is.
        /// </summary>
        private bool ReadPLC_ByIpGroup(string ip, string group, string startAdr, ushort length, ref ConcurrentDictionary<string, object> cdPlcTag)
        {
            if (!ReadStartAdrAndLength_Ip(ip, startAdr, length, out byte[] buffer))
            {
                return false;
            }
            return SplitBufferToTags(IpSeekDeviceType(ip), buffer, ref cdPlcTag, out _);
        }
    }
}
