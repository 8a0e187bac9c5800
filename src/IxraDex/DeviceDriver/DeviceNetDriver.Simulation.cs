/*
 * Simulates PLC reads and writes against the shared DriverCache, and loads channel configuration
 * from DataTables into that cache. WritePLC_SIM converts an incoming value to the tag's declared
 * type. It then pushes the value into the flat tag cache and into the per-operation, per-IP-group
 * and per-IP views of the same tag. The ReadPLC_*_SIM methods hand those cached entries or inner
 * dictionaries straight back. The loader methods read device, operation and tag tables and build
 * nested ConcurrentDictionary maps keyed by device, operation name or IP. They store these maps in
 * DriverCache through small get-or-create helpers, and the read methods need those caches filled,
 * since a missing key throws from the dictionary indexer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.Concurrent;
using OpcBasic;
using System.Text;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        #region SIM

        /// <summary>
        /// Writes a simulated value for one tag. The tag must exist in Cache_Tag, because that
        /// lookup runs before any try block and throws KeyNotFoundException otherwise. A value that
        /// cannot be converted to the tag type also throws from the switch before any cache is
        /// touched. After conversion, each cache view is updated in its own try block whose
        /// exceptions are swallowed, so a tag missing from one view is still written to the others.
        /// </summary>
        public static void WritePLC_SIM(string tagID, object value)
        {

            object tagValue = null;
            #region cType

            ConcurrentDictionary<string, object> cType = DriverCache[CacheType.Cache_Tag];
            TagFormat tagi = (TagFormat)cType[tagID.ToString()];
            int TagTypeID = tagi.TagTypeID;
            // Any TagTypeID not listed in this switch leaves tagValue null, and that null is still
            // written into every cache below.
            switch (TagTypeID)
            {
                case (int)TagType.Boolen:
                    Boolean Value_bool;
                    // Matching is case-insensitive because of ToLower, so "True", "TRUE" and "1"
                    // give true. Any other text, such as "yes" or "2", falls to false rather than
                    // throwing. A null value throws NullReferenceException at the ToString call.
                    switch (value.ToString().ToLower())
                    {
                        case "true":
                        case "1":
                            Value_bool = true;
                            break;
                        case "false":
                        case "0":
                            Value_bool = false;
                            break;
                        default:
                            Value_bool = false;
                            break;
                    }

                    tagValue = Value_bool;
                    break;
                case (int)TagType.Sbyte:
                    // The Sbyte type takes -128 to 127; anything outside throws OverflowException.
                    SByte Value_sbyte = Convert.ToSByte(value);
                    tagValue = Value_sbyte;
                    break;
                case (int)TagType.Byte:
                    // Convert.ToByte accepts 0 to 255. For example, "300" throws OverflowException
                    // and "abc" throws FormatException, and both escape the method because the
                    // switch sits outside any try block.
                    Byte Value_byte = Convert.ToByte(value);
                    tagValue = Value_byte;
                    break;
                case (int)TagType.Short:
                    Int16 Value_Int16 = Convert.ToInt16(value);
                    tagValue = Value_Int16;
                    break;

                case (int)TagType.UInt16:
                    UInt16 Value_UInt16 = Convert.ToUInt16(value);
                    tagValue = Value_UInt16;
                    break;

                case (int)TagType.Int32:
                    Int32 Value_Int32 = Convert.ToInt32(value);
                    tagValue = Value_Int32;
                    break;

                case (int)TagType.ULong:
                    UInt64 Value_UInt64 = Convert.ToUInt64(value);
                    tagValue = Value_UInt64;
                    break;
                case (int)TagType.Float:
                    Single Value_single = Convert.ToSingle(value);
                    tagValue = Value_single;
                    break;
                case (int)TagType.Double:
                    Double Value_Double = Convert.ToDouble(value);
                    tagValue = Value_Double;
                    break;
                case (int)TagType.String:
                    string Value_String = Convert.ToString(value);
                    tagValue = Value_String;
                    break;
                case (int)TagType.Byte_Raw:
                    // Each character becomes one ASCII byte, so "AB" gives {65, 66}. Characters
                    // outside ASCII are replaced by '?' by the ASCII encoder.
                    Byte[] Value_Raw = Encoding.ASCII.GetBytes(value.ToString());
                    tagValue = Value_Raw;
                    break;
            }
            try
            {
                // The flat Cache_Tag entry is refreshed and marked online only for tags whose
                // IsMonitor is not 1. Monitored tags keep their previous Cache_Tag value, but
                // still get the new value in the other views below.
                if (tagi.IsMonitor != 1)
                {
                    ConcurrentDictionary<string, object> cType_temp4_Item = DriverCache[CacheType.Cache_Tag];
                    TagFormat tagi_TagAdrListTagFormat_Item = (TagFormat)cType_temp4_Item[tagID.ToString()];
                    // This block and the repeated IsMonitor blocks inside each view update below
                    // all write the same Cache_Tag entry; only the repeats store it back with
                    // AddOrUpdate.
                    tagi_TagAdrListTagFormat_Item.TagValue = tagValue;
                    tagi_TagAdrListTagFormat_Item.IsOnLine = true;
                }
                else
                {
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Per-operation view, reached as
                // Cache_OpQualityDataList[OpName][TagAdrListTagFormat][tagID]. The entry's value
                // is set regardless of IsMonitor and stored back under the same key, which is the
                // dictionary ReadPLC_ByOp_SIM returns.
                ConcurrentDictionary<string, object> cType_temp1 = DriverCache[CacheType.Cache_OpQualityDataList];
                ConcurrentDictionary<string, object> cType_temp2 = ((ConcurrentDictionary<string, object>)(cType_temp1[tagi.OpName]));
                ConcurrentDictionary<string, object> cType_temp3 = ((ConcurrentDictionary<string, object>)(cType_temp2[CacheType.TagAdrListTagFormat]));
                TagFormat tagi_Item = (TagFormat)cType_temp3[tagID.ToString()];
                tagi_Item.TagValue = tagValue;
                cType_temp3.AddOrUpdate(tagID.ToString(), tagi_Item, (key, oldValue) => tagi_Item);
                if (tagi.IsMonitor != 1)
                {
                    ConcurrentDictionary<string, object> cType_temp4 = DriverCache[CacheType.Cache_Tag];
                    TagFormat tagi_TagAdrListTagFormat = (TagFormat)cType_temp4[tagID.ToString()];
                    tagi_TagAdrListTagFormat.TagValue = tagValue;
                    tagi_TagAdrListTagFormat.IsOnLine = true;
                    cType_temp4.AddOrUpdate(tagID.ToString(), tagi_TagAdrListTagFormat, (key, oldValue) => tagi_TagAdrListTagFormat);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Same update for the Qd per-operation cache, which ReadPLC_ByOp_SIM_Qd reads.
                ConcurrentDictionary<string, object> cType_temp1 = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
                ConcurrentDictionary<string, object> cType_temp2 = ((ConcurrentDictionary<string, object>)(cType_temp1[tagi.OpName]));
                ConcurrentDictionary<string, object> cType_temp3 = ((ConcurrentDictionary<string, object>)(cType_temp2[CacheType.TagAdrListTagFormat]));
                TagFormat tagi_Item = (TagFormat)cType_temp3[tagID.ToString()];
                tagi_Item.TagValue = tagValue;
                cType_temp3.AddOrUpdate(tagID.ToString(), tagi_Item, (key, oldValue) => tagi_Item);
                if (tagi.IsMonitor != 1)
                {
                    ConcurrentDictionary<string, object> cType_temp4 = DriverCache[CacheType.Cache_Tag];
                    TagFormat tagi_TagAdrListTagFormat = (TagFormat)cType_temp4[tagID.ToString()];
                    tagi_TagAdrListTagFormat.TagValue = tagValue;
                    tagi_TagAdrListTagFormat.IsOnLine = true;
                    cType_temp4.AddOrUpdate(tagID.ToString(), tagi_TagAdrListTagFormat, (key, oldValue) => tagi_TagAdrListTagFormat);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Monitor view, nested by the tag's IP, then its Group, then TagAdrListTagFormat,
                // matching the path ReadPLC_ByIpGroup_SIM walks. A tag whose IP or Group is not
                // present there just skips this view.
                ConcurrentDictionary<string, object> cType_temp1 = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> cType_temp2 = ((ConcurrentDictionary<string, object>)(cType_temp1[tagi.IP]));
                ConcurrentDictionary<string, object> cType_temp3 = ((ConcurrentDictionary<string, object>)(cType_temp2[tagi.Group]));
                ConcurrentDictionary<string, object> cType_temp4 = ((ConcurrentDictionary<string, object>)(cType_temp3[CacheType.TagAdrListTagFormat]));
                TagFormat tagi_Item = (TagFormat)cType_temp4[tagID.ToString()];
                tagi_Item.TagValue = tagValue;
                cType_temp4.AddOrUpdate(tagID.ToString(), tagi_Item, (key, oldValue) => tagi_Item);
                if (tagi.IsMonitor != 1)
                {
                    ConcurrentDictionary<string, object> cType_temp5 = DriverCache[CacheType.Cache_Tag];
                    TagFormat tagi_TagAdrListTagFormat = (TagFormat)cType_temp5[tagID.ToString()];
                    tagi_TagAdrListTagFormat.TagValue = tagValue;
                    tagi_TagAdrListTagFormat.IsOnLine = true;
                    cType_temp5.AddOrUpdate(tagID.ToString(), tagi_TagAdrListTagFormat, (key, oldValue) => tagi_TagAdrListTagFormat);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Seek view, nested by IP only; this is the dictionary
                // LoadChannelIPSeekTagIDIxradex builds and ReadPLC_ByIp_SIM returns.
                ConcurrentDictionary<string, object> cType_temp1 = DriverCache[CacheType.Cache_IpSeekList];
                ConcurrentDictionary<string, object> cType_temp2 = ((ConcurrentDictionary<string, object>)(cType_temp1[tagi.IP]));
                ConcurrentDictionary<string, object> cType_temp3 = ((ConcurrentDictionary<string, object>)(cType_temp2[CacheType.TagAdrListTagFormat]));
                TagFormat tagi_Item = (TagFormat)cType_temp3[tagID.ToString()];
                tagi_Item.TagValue = tagValue;
                cType_temp3.AddOrUpdate(tagID.ToString(), tagi_Item, (key, oldValue) => tagi_Item);
                if (tagi.IsMonitor != 1)
                {
                    ConcurrentDictionary<string, object> cType_temp4 = DriverCache[CacheType.Cache_Tag];
                    TagFormat tagi_TagAdrListTagFormat = (TagFormat)cType_temp4[tagID.ToString()];
                    tagi_TagAdrListTagFormat.TagValue = tagValue;
                    tagi_TagAdrListTagFormat.IsOnLine = true;
                    cType_temp4.AddOrUpdate(tagID.ToString(), tagi_TagAdrListTagFormat, (key, oldValue) => tagi_TagAdrListTagFormat);
                }
            }
            catch (Exception)
            {
            }
            #endregion
        }
        /////////////////////////////////////////
        ////本方法提供只查詢單一TagID的數值會與Request有關/////
        /////////////////////////////////////////
        public static bool ReadPLC_SIM(string tagID, out TagFormat value)
        {
            // Returns the Cache_Tag entry for one tag. The result is true whenever the method
            // returns, because an unknown tagID throws KeyNotFoundException from the indexer
            // instead of producing false.
            bool blReturn = false;
            #region cType
            ConcurrentDictionary<string, object> cType = DriverCache[CacheType.Cache_Tag];
            TagFormat tagi = (TagFormat)cType[tagID.ToString()];
            value = tagi;
            blReturn = true;
            #endregion
            return blReturn;
        }
        /////////////////////////////////////////
        ////本方法提供只查詢單一OpName的數值會與Request有關/////
        /////////////////////////////////////////
        public static bool ReadPLC_ByOp_SIM(string opName, out ConcurrentDictionary<string, object> tagValue)
        {
            // Hands back the operation's inner tag dictionary itself, keyed by TagID, so later
            // WritePLC_SIM updates show through it. An unknown opName throws instead of returning
            // false.
            bool blReturn = false;
            #region cType
            ConcurrentDictionary<string, object> cType = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cType_Item3 = ((ConcurrentDictionary<string, object>)(cType[opName]));
            tagValue = ((ConcurrentDictionary<string, object>)(cType_Item3[CacheType.TagAdrListTagFormat]));
            blReturn = true;
            #endregion
            return blReturn;
        }
        /////////////////////////////////////////
        ////本方法提供只查詢單一OpName的數值會與Wait有關/////
        /////////////////////////////////////////
        public static bool ReadPLC_ByOp_SIM_Qd(string opName, out ConcurrentDictionary<string, object> tagValue)
        {
            // Same lookup as ReadPLC_ByOp_SIM but from Cache_OpQualityDataList_Qd, the second
            // per-operation cache that WritePLC_SIM keeps in step.
            bool blReturn = false;
            #region cType
            ConcurrentDictionary<string, object> cType = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> cType_Item3 = ((ConcurrentDictionary<string, object>)(cType[opName]));
            tagValue = ((ConcurrentDictionary<string, object>)(cType_Item3[CacheType.TagAdrListTagFormat]));
            blReturn = true;
            #endregion
            return blReturn;
        }
        /////////////////////////////////////////
        ////本方法提供只查詢單一IP的數值會與Seek有關/////
        /////////////////////////////////////////
        public static bool ReadPLC_ByIp_SIM(string ip, out ConcurrentDictionary<string, object> tagValue)
        {
            // Returns the tag dictionary stored under this IP in Cache_IpSeekList, as built by
            // LoadChannelIPSeekTagIDIxradex through CacheAddChannelIPSeekList.
            bool blReturn = false;
            #region cType
            ConcurrentDictionary<string, object> cType = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> cType_Item3 = ((ConcurrentDictionary<string, object>)(cType[ip]));
            tagValue = ((ConcurrentDictionary<string, object>)(cType_Item3[CacheType.TagAdrListTagFormat]));
            blReturn = true;
            #endregion
            return blReturn;
        }
        /////////////////////////////////////////
        ////本方法提供只查詢單一IP與單一Group的數值會與Monitor有關/////
        /////////////////////////////////////////
        public static bool ReadPLC_ByIpGroup_SIM(string ip, string group, out ConcurrentDictionary<string, object> tagValue)
        {
            // Walks IP, then group, then TagAdrListTagFormat in Cache_IpGroupMonitorList; a
            // missing key at any level throws.
            bool blReturn = false;
            #region cType
            ConcurrentDictionary<string, object> cType = DriverCache[CacheType.Cache_IpGroupMonitorList];
            ConcurrentDictionary<string, object> cType_Item3 = ((ConcurrentDictionary<string, object>)(cType[ip]));
            ConcurrentDictionary<string, object> cType_Item4 = ((ConcurrentDictionary<string, object>)(cType_Item3[group]));
            tagValue = ((ConcurrentDictionary<string, object>)(cType_Item4[CacheType.TagAdrListTagFormat]));
            blReturn = true;
            #endregion
            return blReturn;
        }
        #endregion

        #region For DeviceNet (MT4K)
        //載入運行中通道設置
        private void LoadRunChannelSet_MT4K(DataTable dtA, DataTable dtB, DataTable dtDevice)
        {
            // Builds device, operation and hardware-connection maps under Cache_Device from three
            // tables. dtDevice supplies DeviceAB, DeviceType and an optional DeviceParam, dtA maps
            // operation names to IPs, and dtB lists hardware IPs. Any exception is logged and ends
            // the load, and entries stored before it stay in place.
            try
            {
                ConcurrentDictionary<string, object> cdTypeAB = new ConcurrentDictionary<string, object>();
                ConcurrentDictionary<string, object> cdParamAB = new ConcurrentDictionary<string, object>();
                // TryAdd keeps the first row for a repeated DeviceAB. The map is stored inside the
                // loop, so each iteration re-stores the same growing dictionary, and a table with
                // zero rows writes no DeviceAndType or DeviceAndParam entry at all.
                for (int i = 0; i < dtDevice.Rows.Count; i++)
                {
                    string key = dtDevice.Rows[i]["DeviceAB"].ToString();
                    string value = dtDevice.Rows[i]["DeviceType"].ToString();
                    string paramvalue = "";
                    if (dtDevice.Columns.Contains("DeviceParam"))
                    {
                        // Strips line breaks, and a cell that holds only the text "null" is stored as
                        // an empty string. The "\r\n" replace can never match because "\r" and
                        // "\n" are already removed.
                        paramvalue = dtDevice.Rows[i]["DeviceParam"].ToString().Replace("\r", "").Replace("\n", "").Replace("\r\n", "");
                        if (paramvalue == "null") paramvalue = "";
                    }
                    cdTypeAB.TryAdd(key, value);
                    cdParamAB.TryAdd(key, paramvalue);
                    CacheAddChannelDevice(CacheType.DeviceAndType, cdTypeAB);
                    CacheAddChannelDevice(CacheType.DeviceAndParam, cdParamAB);
                }

                ConcurrentDictionary<string, object> cdOpIpList = new ConcurrentDictionary<string, object>();
                // Maps each operation name to its IP; a repeated operation name keeps its first
                // IP. An empty dtA leaves OpIpList unwritten.
                for (int i = 0; i < dtA.Rows.Count; i++)
                {
                    string key = dtA.Rows[i][CacheType.OpName].ToString();
                    string value = dtA.Rows[i]["IP"].ToString();
                    cdOpIpList.TryAdd(key, value);
                    CacheAddChannelDevice(CacheType.OpIpList, cdOpIpList);
                }

                ConcurrentDictionary<string, object> cdHdConnState = new ConcurrentDictionary<string, object>();
                ConcurrentDictionary<string, object> cdIpConnList = new ConcurrentDictionary<string, object>();
                ConcurrentDictionary<string, object> cdIpOpList = new ConcurrentDictionary<string, object>();
                for (int j = 0; j < dtB.Rows.Count; j++)
                {
                    string _IpAdrrHardware = dtB.Rows[j]["IP"].ToString();
                    // Every hardware IP starts with IsConnOnLine false; a repeated IP in dtB keeps
                    // the first state object.
                    HDConnState _stateHD = new HDConnState();
                    _stateHD.IpAdrrHardware = _IpAdrrHardware;
                    _stateHD.IsConnOnLine = false;
                    cdHdConnState.TryAdd(_IpAdrrHardware, _stateHD);
                    CacheAddChannelDevice(CacheType.HdConnState, cdHdConnState);

                    List<string> opInIPList = new List<string>();
                    // Single quotes in the IP are doubled so the value stays one string literal in
                    // the DataTable filter expression. For example, dtA rows OP1→X and OP2→X with
                    // a dtB row X give IpOpList[X] = [OP1, OP2], while an IP with no operations
                    // gets an empty list.
                    DataTable dtQueryOps = DataTableSelect.SelectTable(dtA, "IP='" + _IpAdrrHardware.Replace("'", "''") + "'");
                    for (int h = 0; h < dtQueryOps.Rows.Count; h++)
                    {
                        string opInDevice = dtQueryOps.Rows[h][CacheType.OpName].ToString();
                        opInIPList.Add(opInDevice);
                    }
                    cdIpOpList.TryAdd(_IpAdrrHardware, opInIPList);
                    CacheAddChannelDevice(CacheType.IpOpList, cdIpOpList);

                    // When currentReadType is 1, the connection text is preset to a success
                    // message; otherwise the entry holds null.
                    if (currentReadType == 1)
                    {
                        cdIpConnList.TryAdd(_IpAdrrHardware, "Connection for device[" + _IpAdrrHardware + "] successful!");
                    }
                    else
                    {
                        cdIpConnList.TryAdd(_IpAdrrHardware, null);
                    }
                    CacheAddChannelDevice(CacheType.IpConnList, cdIpConnList);
                }
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "[MT4K]LoadRunChannelSet.Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// Get-or-create for the Cache_Device container. cmd, such as DeviceAndType, is set to
        /// cdTemp, replacing any earlier map for that cmd. The container is then written back to
        /// DriverCache, so the first call creates it. Exceptions are logged and swallowed.
        /// </summary>
        private void CacheAddChannelDevice(string cmd, ConcurrentDictionary<string, object> cdTemp)
        {
            try
            {
                ConcurrentDictionary<string, object> cType = new ConcurrentDictionary<string, object>();
                if (!DriverCache.ContainsKey(CacheType.Cache_Device))
                {
                    cType = new ConcurrentDictionary<string, object>();
                }
                else
                {
                    cType = DriverCache[CacheType.Cache_Device];
                }
                cType.AddOrUpdate(cmd, cdTemp, (key, oldValue) => cdTemp);
                DriverCache.AddOrUpdate(CacheType.Cache_Device, cType, (key, oldValue) => cType);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "[MT4K]CacheAddChannelDevice.Exception:" + ex);
            }
        }
        #endregion
        #region For EtherCategoryNet (SIM)

        //載入運行中通道設置
        private void LoadChannelOpTagTypeCodeIDTagIDIxradex(DataTable dt_items)
        {
            // Stores TagID→TagTypeCode for one operation under Cache_OpTagTypeCodeIDList. The
            // operation name is taken from the first row only, so every row is filed under that
            // operation. An empty table throws at row 0 and is logged, and a repeated TagID keeps
            // its first type code.
            try
            {
                ConcurrentDictionary<string, object> dicTemp_code_tagtype = new ConcurrentDictionary<string, object>();
                string _opna = dt_items.Rows[0]["OpName"].ToString();
                for (int k = 0; k < dt_items.Rows.Count; k++)
                {
                    string _tagid = dt_items.Rows[k]["TagID"].ToString();
                    string _typecode = dt_items.Rows[k]["TagTypeCode"].ToString();
                    dicTemp_code_tagtype.TryAdd(_tagid, _typecode);
                    CacheAddChannelOpTagTypeCodeIDList(_opna, dicTemp_code_tagtype);
                }
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "LoadChannelOpTagTypeCodeIDTagIDIxradex.Exception:" + ex);
            }
        }
        /// <summary>
        /// Same get-or-create pattern as CacheAddChannelDevice, but for Cache_OpTagTypeCodeIDList
        /// keyed by operation name; the whole TagID map for that operation is replaced.
        /// </summary>
        private void CacheAddChannelOpTagTypeCodeIDList(string cmd, ConcurrentDictionary<string, object> cdTemp)
        {
            try
            {
                ConcurrentDictionary<string, object> cType = new ConcurrentDictionary<string, object>();
                if (!DriverCache.ContainsKey(CacheType.Cache_OpTagTypeCodeIDList))
                {
                    cType = new ConcurrentDictionary<string, object>();
                }
                else
                {
                    cType = DriverCache[CacheType.Cache_OpTagTypeCodeIDList];
                }

                cType.AddOrUpdate(cmd, cdTemp, (key, oldValue) => cdTemp);
                DriverCache.AddOrUpdate(CacheType.Cache_OpTagTypeCodeIDList, cType, (key, oldValue) => cType);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "CacheAddChannelOpTagTypeCodeIDList.Exception:" + ex);
            }
        }
        /// <summary>
        /// Builds the seek entry for one IP from its tag rows. IP, MonitoringTime, IsMonitor and
        /// VariableStart come from the first row only. The finished dictionary replaces whatever
        /// was stored under that IP in Cache_IpSeekList.
        /// </summary>
        private void LoadChannelIPSeekTagIDIxradex(DataTable dtItems)
        {
            try
            {
                ConcurrentDictionary<string, object> cdSeek = new ConcurrentDictionary<string, object>();
                List<string> tagAdrList = new List<string>();
                List<ushort> tagAdrLengthList = new List<ushort>();
                ConcurrentDictionary<string, object> tagFormatList = new ConcurrentDictionary<string, object>();
                string ip = dtItems.Rows[0]["IP"].ToString();
                // Default of 1000 is kept when MonitoringTime is missing or not convertible; the
                // failure is logged and loading continues.
                int monitorInterval = 1000;
                try
                {
                    monitorInterval = Convert.ToInt32(dtItems.Rows[0]["MonitoringTime"]);
                }
                catch
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "LoadChannelIPSeekTagIDIxradex.MonitoringTime err");
                }

                // Unlike MonitoringTime, a bad IsMonitor value is not caught here, so it abandons
                // the whole entry and is logged by the outer catch.
                int isMonitor = Convert.ToInt32(dtItems.Rows[0]["IsMonitor"]);
                ushort startOffset, endOffset, maxLength;
                // Fills the tag address list, the address lengths and the tag format map by
                // reference. It also reports the start and end offsets and the maximum length used
                // below.
                CollectTagListFromFile(true, dtItems, ref tagAdrList, ref tagAdrLengthList, ref tagFormatList, out startOffset, out endOffset, out maxLength);

                cdSeek.TryAdd(CacheType.TagAdrList, tagAdrList.ToArray());
                cdSeek.TryAdd(CacheType.TagAdrListLength, tagAdrLengthList.ToArray());
                // The tag format map stored here, keyed by TagID, is the dictionary
                // ReadPLC_ByIp_SIM returns and WritePLC_SIM updates.
                cdSeek.TryAdd(CacheType.TagAdrListTagFormat, tagFormatList);
                cdSeek.TryAdd(CacheType.GroupMonitorInterval, monitorInterval);
                cdSeek.TryAdd(CacheType.GroupIsMonitor, isMonitor);
                string variableStart = dtItems.Rows[0]["VariableStart"].ToString();
                // With "%" in VariableStart, the offset is appended after ".MW", so "%DB1" and
                // offset 20 give "%DB1.MW20". Without it, the offset is appended directly, so "D"
                // and 20 give "D20".
                if (variableStart.Contains("%"))
                    cdSeek.TryAdd(CacheType.TagStartAdr, variableStart + ".MW" + startOffset.ToString());
                else
                    cdSeek.TryAdd(CacheType.TagStartAdr, variableStart + startOffset.ToString());

                cdSeek.TryAdd(CacheType.TagAdrListMaxLength, maxLength);

                CacheAddChannelIPSeekList(ip, cdSeek);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "LoadChannelIPSeekTagIDIxradex" + ex);
            }
        }
        /// <summary>
        /// Same get-or-create pattern for Cache_IpSeekList keyed by IP; a later load for the same
        /// IP replaces the earlier seek entry.
        /// </summary>
        private void CacheAddChannelIPSeekList(string cmd, ConcurrentDictionary<string, object> cdTemp)
        {
            try
            {
                ConcurrentDictionary<string, object> cType = new ConcurrentDictionary<string, object>();
                if (!DriverCache.ContainsKey(CacheType.Cache_IpSeekList))
                {
                    cType = new ConcurrentDictionary<string, object>();
                }
                else
                {
                    cType = DriverCache[CacheType.Cache_IpSeekList];
                }

                cType.AddOrUpdate(cmd, cdTemp, (key, oldValue) => cdTemp);
                DriverCache.AddOrUpdate(CacheType.Cache_IpSeekList, cType, (key, oldValue) => cType);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, GlobalConst.GC_CONNECTSecsState, "CacheAddChannelDevice" + ex);
            }
        }
        #endregion
    }
}
