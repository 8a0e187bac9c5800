/*
 * Reads and writes Omron FINS PLC tags for the driver, working from tag dictionaries held in
 * DriverCache under CacheType keys. List reads walk nested dictionaries down to a
 * TagAdrListTagFormat dictionary. The dictionaries are keyed by IP, operation number or group. The
 * list reads then refresh that dictionary through ReadTagList_Fins3 or ReadTagList_Fins2. Block
 * reads instead fetch a run of data from a start address and hand the bytes to BufferSplit to fill
 * the tags. Single-tag reads and writes look the tag up in Cache_Tag, resolve its connection and
 * check IsOnLinePLC, then dispatch on TagTypeID to the typed library call. Failures mostly come
 * back as a code and message from ErrorHandler in the TagFormat fields, though several cache
 * lookups throw to the caller on a missing key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using ConLink;
using ConLink.Profinet.Omron;
using OpcBasic;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        #region 特殊功能

        #region 读数据库配置集中监控比较
        
        /// <summary>
        /// Resolves the group entry two levels deep (Cache_IpGroupMonitorList, then ip, then
        /// groupKey) and refreshes that group's tag dictionary through ReadTagList_Fins3. A wrong
        /// type in any of the as casts yields null, and the next indexer on that null throws; the
        /// catch turns that, like a missing key, into false.
        /// </summary>
        private bool ReadTagList_IpGroupMonitorList(string ip, string groupKey, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            
            try
            {
                //重新整理数据池数据
                ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_IpGroupMonitorList] as ConcurrentDictionary<string, object>;
                ConcurrentDictionary<string, object> cdSlave = cdMaster[ip] as ConcurrentDictionary<string, object>;
                ConcurrentDictionary<string, object> cdTag = cdSlave[groupKey] as ConcurrentDictionary<string, object>;
                // These two reads also require the group entry to hold a string under TagStartAdr
                // and a boxed ushort under TagAdrListMaxLength. A missing key, or a boxed int in
                // the length slot, throws and ends in the catch below.
                string startAdr = (string)cdTag[CacheType.TagStartAdr];
                UInt16 maxLength = (ushort)cdTag[CacheType.TagAdrListMaxLength];
                ConcurrentDictionary<string, object> cdData = cdTag[CacheType.TagAdrListTagFormat] as ConcurrentDictionary<string, object>;

                string errorMessage;
                // cdData is a local copy of the cache reference. After this call it points at the
                // rebuilt dictionary, while the cache entry under TagAdrListTagFormat still holds
                // the dictionary it had before. A failed refresh hands back null through cdPlcTag
                // and returns false.
                bool readResult = ReadTagList_Fins3(ref cdData, out errorMessage);


                cdPlcTag = cdData;
                return readResult;
            }

            catch (Exception ex)
            {
                // cdPlcTag keeps the null set at entry, so the caller sees the same false and null
                // as for a failed refresh.
                return false;
            }
        }
        #endregion




        #region 按起始地址群读
        /// <summary>
        /// Reads a block of length units starting at startAdr from the PLC behind opNo. It splits
        /// the result into that operation's tag dictionary in Cache_OpQualityDataList. None of this
        /// is inside a try, so a missing opNo or a wrong cast throws to the caller. On failure
        /// every tag in the dictionary is stamped with an error code: TagValue becomes the code as
        /// text and IsOnLine becomes false.
        /// </summary>
        private bool ReadByte_StartAdr(string opNo, string startAdr, ushort length, out byte[] buffer, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            buffer = null;

            // Cache_OpQualityDataList maps opNo to an entry whose TagAdrListTagFormat slot holds
            // the tag dictionary that is filled or stamped below.
            ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cdSlave = (ConcurrentDictionary<string, object>)cdMaster[opNo];
            ConcurrentDictionary<string, object> cdTag = (ConcurrentDictionary<string, object>)cdSlave[CacheType.TagAdrListTagFormat];

            // The connection found for opNo must be an OmronFinsNet or this cast throws; a null
            // result takes the offline branch.
            OmronFinsNet ofns = (OmronFinsNet)OpSeekConn(opNo);
            string ms_DeviceType, message;

            // With no connection, every tag gets the Offline code, but cdPlcTag stays null. The
            // read-failure branch below, by contrast, hands the stamped dictionary back.
            if (ofns == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Read", "ip error:" + opNo + ",read Address Error:" + startAdr + ",Length=" + length);
                }

                //先设定Server Code值,再进行错误信息传递
                Int32 serverCode;
                string serverString;
                ErrorHandler.GetErrorContent(ErrorCode.Offline, out serverCode, out serverString);
                foreach (KeyValuePair<string, object> item in cdTag)
                {
                    string key = item.Key;
                    TagFormat ts = (TagFormat)item.Value;
                    ts.TagValue = serverCode.ToString();
                    ts.Code = serverCode;
                    ts.Message = serverString ?? "";
                    ts.IsOnLine = false;
                    // Updating entries while enumerating a ConcurrentDictionary does not throw.
                    // AddOrUpdate stores the stamped TagFormat under its existing key, so the key
                    // set never changes.
                    cdTag.AddOrUpdate(key.ToString(), ts, (k, v) => ts);
                }
                return false;
            }



            //判断IP是否在线
            bool bool_IsLinked = IsOnLinePLC(ofns.IpAddress);

            // Only a PLC reported online is read. Otherwise buffer stays null and follows the same
            // path as a failed read.
            if (bool_IsLinked == true)
            {
                OperateResult<byte[]> byteResults = ofns.Read(startAdr, length);
                // Only Content is kept and IsSuccess is not consulted, so a null Content is the
                // sole sign of failure here.
                buffer = byteResults.Content;
            }
            else
            {
                buffer = null;
            }





            // Both an offline PLC and a read with no content land here, and both are reported with
            // the GroupReadOverLength code. For example, an offline PLC's tags all show that code
            // rather than Offline.
            if (buffer == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog
                    (
                        Enum_LogType.Alarm, "Read", "ip error:" + opNo + ",read Address Error:" + startAdr + ",Length=" + length
                    );
                }

                Int32 serverCode;
                string serverString;
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out serverCode, out serverString);
                foreach (KeyValuePair<string, object> item in cdTag)
                {
                    string key = item.Key;
                    TagFormat ts = (TagFormat)item.Value;
                    ts.TagValue = serverCode.ToString();
                    ts.Code = serverCode;
                    ts.IsOnLine = false;
                    ts.Message = serverString ?? "";
                    cdTag.AddOrUpdate(key.ToString(), ts, (k, v) => ts);
                }

                // The stamped dictionary is handed back, so each tag carries the error code to the
                // caller.
                cdPlcTag = cdTag;
                return false;
            }
            else
            {
                // The device type looked up from the connection's IP steers how BufferToCD_CJ2M
                // cuts the buffer into cdTag. Its message output is not checked, so true only
                // means the block read returned bytes.
                ms_DeviceType = IpSeekDeviceType(ofns.IpAddress);
                BufferSplit.BufferToCD_CJ2M(ms_DeviceType, buffer, ref cdTag, out message);
                cdPlcTag = cdTag;
                return true;
            }
        }
        #endregion


        /// <summary>
        /// 按IP和起始地址读字节
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="startAdr"></param>
        /// <param name="length"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private bool ReadBytes_Fins3(string ipAddress, string startAdr, ushort length, out byte[] buffer)
        {
            // Uses the same connection and online checks as the block reads but returns only the
            // raw bytes and touches no tag dictionary. It returns true exactly when buffer is
            // non-null. Either failure is logged only when isWriteMonitorLog is 1.
            buffer = null;

            OmronFinsNet ofns = (OmronFinsNet)IpSeekConn(ipAddress);

            if (ofns == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Read", "connect error, ip:" + ipAddress + ",read Address Error:" + startAdr + ",Length=" + length);
                }
                return false;
            }

            // An offline PLC is not read; buffer stays null and the failure is logged as a read
            // error.
            if (IsOnLinePLC(ofns.IpAddress))
            {
                OperateResult<byte[]> byteResults = ofns.Read(startAdr, length);
                buffer = byteResults.Content;
            }
            else
            {
                buffer = null;
            }

            if (buffer == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Read", "read error, ip:" + ipAddress + ",read Address Error:" + startAdr + ",Length=" + length);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// 读取数据库中的监控信号TAG字典
        /// </summary>
        /// <param name="cdPlcTag"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ReadTagList_Fins3(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Results go into a new dictionary, and the caller's reference is swapped to it only
            // after every tag has been read. An exception part way through leaves the caller with
            // null and discards the partial result.
            ConcurrentDictionary<string, object> cdNew = new ConcurrentDictionary<string, object>();
            try
            {
                // Each key is passed to ReadTagByID as the tag id. An empty input dictionary
                // yields an empty result and true.
                foreach (KeyValuePair<string, object> kp in cdPlcTag)
                {
                    string sAdr = kp.Key.ToString();
                    TagFormat value = (TagFormat)kp.Value;
                    TagFormat returnValue;
                    ReadTagByID(sAdr, out returnValue);

                    // Only TagValue, Code and Message are copied from the fresh read; the other
                    // fields of the TagFormat from the input dictionary, such as its address and
                    // type, are kept.
                    value.TagValue = returnValue.TagValue;
                    value.Code = returnValue.Code;
                    value.Message = returnValue.Message;
                    // A tag counts as online exactly when the read returned code 0. For example,
                    // code 0 gives true, and any other code, negative included, gives false.
                    value.IsOnLine = (returnValue.Code == 0) ? (true) : (false);
                    cdNew.TryAdd(kp.Key, value);
                }
                errorMessage = "";
                cdPlcTag = cdNew;
                return true;
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type, message and stack trace, so
                // errorMessage carries all of it.
                errorMessage = ex.ToString();
                cdPlcTag = null;
                return false;
            }
        }

        

        /// <summary>
        /// 解析OP返回值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="opResults"></param>
        /// <returns></returns>
        private bool GetOperateValue_Fins<T>(OperateResult<T> opResults, ref TagFormat tagValue)
        {
            // Turns a library result into the tag's value, code and message. The bool return
            // mirrors opResults.IsSuccess.
            if (opResults.IsSuccess)
            {
                //针对String型的特别处理
                if (opResults.Content is byte[])
                {
                    // byte[] content is decoded as ASCII, so callers see text. For example, bytes
                    // 0x41 0x42 0x43 become "ABC", and any byte above 0x7F decodes as '?'.
                    tagValue.TagValue = Encoding.ASCII.GetString(opResults.Content as byte[]);
                }
                else
                {
                    // Any other content, a string included, is stored in TagValue as the object
                    // itself (boxed for value types).
                    tagValue.TagValue = opResults.Content;
                }

                Int32 serverCode;
                string serverString;
                ErrorHandler.GetErrorContent(ErrorCode.NoError, out serverCode, out serverString); ;
                tagValue.Code = serverCode;
                tagValue.Message = serverString ?? "";

                return true;
            }

            else
            {
                Int32 serverCode;
                string serverString;
                // On failure, TagValue holds the SysRetuen code as text, and Message holds the
                // library's own message rather than the ErrorHandler text.
                ErrorHandler.GetErrorContent(ErrorCode.SysRetuen, out serverCode, out serverString);
                tagValue.TagValue = serverCode.ToString();
                tagValue.Code = serverCode;
                tagValue.Message = opResults.ToMessageShowString();
                return false;
            }
        }

        /// <summary>
        /// 写Tag到Fins
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="adr"></param>
        /// <param name="writeBytes"></param>
        /// <returns></returns>
        private bool WriteTag_Fins(string ipAddress, string adr, byte[] writeBytes)
        {
            //声明返回值
            bool isSuccess = false;

            #region 通讯对象尚不存在


            // The connection registered for ipAddress must be an OmronFinsUdp or this cast throws.
            // A null result returns false without logging.
            OmronFinsUdp ofnsUdp = (OmronFinsUdp)IpSeekConn(ipAddress);
            if (ofnsUdp == null)
            {
                return false;
            }

            // The online check uses the ipAddress argument. The bytes are written unchanged at
            // adr, and the result is the library's IsSuccess.
            if (IsOnLinePLC(ipAddress))
            {
                isSuccess = ofnsUdp.Write(adr, writeBytes).IsSuccess;
            }
            else
            {
                isSuccess = false;
            }





            #endregion  通讯对象尚不存在
            return isSuccess;
        }

        /// <summary>
        /// 写Tag到FINS
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="writeValue"></param>
        /// <returns></returns>
        private bool WriteTag_Fins2(string tagName, object writeValue)
        {
            //声明返回值
            bool isSuccess = false;

            #region  检查通讯对象是否存在




            ConcurrentDictionary<string, object> cdAllPlcTag;

            cdAllPlcTag = DriverCache[CacheType.Cache_Tag] as ConcurrentDictionary<string, object>;

            // Only tags present in Cache_Tag can be written; an unknown tag name is logged and
            // returns false.
            if (cdAllPlcTag.ContainsKey(tagName.ToString()))
            {
                #region 调用Fins写Tag过程
                /*  检查Value的Type;
                    检查Tag Address的格式;
                    根据不同的格式调用不同的方法；
                */

                TagFormat tagInfo = (TagFormat)cdAllPlcTag[tagName.ToString()];
                // The connection is resolved from the tag name, not from an IP, and must be an
                // OmronFinsUdp or the cast throws.
                OmronFinsUdp ofnsUdp = (OmronFinsUdp)TagIDSeekConn(tagName);
                if (ofnsUdp == null)
                {
                    return false;
                }

                if (IsOnLinePLC(ofnsUdp.IpAddress))
                {
                    // Writes go to TagDbAndStartAdrWrite, the same field the single-tag read uses
                    // as its address.
                    string adr = tagInfo.TagDbAndStartAdrWrite;
                    Int32 typeID = tagInfo.TagTypeID;

                    switch (typeID)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            bool writeBool = false;
                            // Matching is case-insensitive, so "TRUE", "t" and "False" are
                            // accepted. Any other text, such as "1", returns false without
                            // writing, and a null writeValue throws here.
                            switch (writeValue.ToString().ToLower())
                            {
                                case "true":
                                case "t":
                                    writeBool = true;
                                    break;
                                case "false":
                                case "f":
                                    writeBool = false;
                                    break;
                                default:
                                    return isSuccess;
                            }
                            isSuccess = ofnsUdp.Write(adr, writeBool).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.BYTE:
                            // The byte is widened to a 16-bit short before writing, so 200 is
                            // written as the word 200. Convert.ToByte throws on numbers outside 0
                            // to 255 or on non-numeric text, and nothing here catches that.
                            byte qty_byte = Convert.ToByte(writeValue);
                            isSuccess = ofnsUdp.Write(adr, (short)qty_byte).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.UINT16:
                            UInt16 qty1 = Convert.ToUInt16(writeValue);
                            isSuccess = ofnsUdp.Write(adr, qty1).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.DOUBLE:
                            double qty_double = Convert.ToDouble(writeValue);
                            isSuccess = ofnsUdp.Write(adr, qty_double).IsSuccess;
                            break;

                        // Type id 16 is handled exactly like BYTE: it is converted to a byte and
                        // written as a short.
                        case 16:
                            byte qty_upbyte = Convert.ToByte(writeValue);
                            isSuccess = ofnsUdp.Write(adr, (short)qty_upbyte).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.INT16:
                            Int16 qty2 = Convert.ToInt16(writeValue);

                            isSuccess = ofnsUdp.Write(adr, qty2).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.INT32:
                            Int32 qty3 = Convert.ToInt32(writeValue);

                            isSuccess = ofnsUdp.Write(adr, qty3).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.FLOAT:
                            float qty4 = Convert.ToSingle(writeValue);
                            isSuccess = ofnsUdp.Write(adr, qty4).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.STRING:
                            string qty5 = Convert.ToString(writeValue);
                            isSuccess = ofnsUdp.Write(adr, qty5).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.UINT64:
                            UInt64 qty7 = Convert.ToUInt64(writeValue);
                            isSuccess = ofnsUdp.Write(adr, qty7).IsSuccess;
                            break;

                        case (int)EnumTagTypeID.BYTES:
                            // BYTES writes the ASCII encoding of the value's text. For example,
                            // "AB" becomes 0x41 0x42, and non-ASCII characters become '?'.
                            byte[] buffer = Encoding.ASCII.GetBytes(writeValue.ToString());
                            isSuccess = ofnsUdp.Write(adr, buffer).IsSuccess;
                            break;

                        // An unrecognised type id returns false with nothing written.
                        default:
                            return isSuccess;
                    }
                }
                else
                {
                    isSuccess = false;
                }
                #endregion 写Tag过程
            }
            else
            {
                #region  数据池中没有设备通讯对象
                MesMonitorLog.WriteLog(Enum_LogType.Write, "Read", "No Device in cacheTag :" + tagName);
                #endregion  数据池中没有设备通讯对象
            }
            #endregion  

            return isSuccess;
        }



        /// <summary>
        /// 读TAG从FINS
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        private bool ReadTag_Fins3(string tagName, out TagFormat tagValue)
        {
            //声明返回值
            bool isSuccess = false;
            // This blank TagFormat is what comes back when the tag is not in Cache_Tag; otherwise
            // tagValue is replaced by the cached entry.
            tagValue = new TagFormat();

            #region  检查通讯对象是否存在
            ConcurrentDictionary<string, object> cdAllPlcTag;
            cdAllPlcTag = DriverCache[CacheType.Cache_Tag] as ConcurrentDictionary<string, object>;

            if (cdAllPlcTag.ContainsKey(tagName.ToString()))
            {
                tagValue = (TagFormat)cdAllPlcTag[tagName.ToString()];

                //先设定Server Code值,再进行错误信息传递
                Int32 serverCode;
                string serverString;
                // The code is preset to Undefined, with that code as text in TagValue. Any path
                // below that sets no code keeps it: an offline PLC, BYTE, type 16 or an unlisted
                // type id.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out serverCode, out serverString);
                tagValue.TagValue = serverCode.ToString();
                tagValue.Code = serverCode;
                tagValue.Message = serverString ?? "";

                OmronFinsUdp ofnsUdp = (OmronFinsUdp)TagIDSeekConn(tagName);
                if (ofnsUdp == null)
                {
                    // Without a connection, only Code and Message switch to Offline; TagValue
                    // keeps the Undefined code string.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out serverCode, out serverString); ;
                    tagValue.Code = serverCode;
                    tagValue.Message = serverString ?? "";
                    return false;
                }

                #region 调用Fins读Tag过程
                /*  检查Value的Type;
                    检查Tag Address的格式;
                    根据不同的格式调用不同的方法；
                */

                if (IsOnLinePLC(ofnsUdp.IpAddress))
                {
                    string adr = tagValue.TagDbAndStartAdrWrite;
                    Int32 typeID = tagValue.TagTypeID;
                    switch (typeID)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            isSuccess = this.GetOperateValue_Fins<bool>(ofnsUdp.ReadBool(adr), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.BYTE:
                            break;

                        case (int)EnumTagTypeID.UINT16:
                            isSuccess = this.GetOperateValue_Fins<UInt16>(ofnsUdp.ReadUInt16(adr), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.DOUBLE:
                            isSuccess = this.GetOperateValue_Fins<Double>(ofnsUdp.ReadDouble(adr), ref tagValue);
                            break;

                        // BYTE and type 16 have no read, so isSuccess stays false and the
                        // Undefined preset is kept.
                        case 16:   //这是UBYTE型
                            break;

                        case (int)EnumTagTypeID.INT16:
                            isSuccess = this.GetOperateValue_Fins<Int16>(ofnsUdp.ReadInt16(adr), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.INT32:
                            isSuccess = this.GetOperateValue_Fins<Int32>(ofnsUdp.ReadInt32(adr), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.FLOAT:
                            isSuccess = this.GetOperateValue_Fins<Single>(ofnsUdp.ReadFloat(adr), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.STRING:
                            // STRING and BYTES pass tagValue.Length as the read length, so that
                            // field must be set for those types.
                            isSuccess = this.GetOperateValue_Fins<String>(ofnsUdp.ReadString(adr, (ushort)tagValue.Length), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.UINT64:
                            isSuccess = this.GetOperateValue_Fins<UInt64>(ofnsUdp.ReadUInt64(adr), ref tagValue);
                            break;

                        case (int)EnumTagTypeID.BYTES:
                            isSuccess = this.GetOperateValue_Fins<byte[]>(ofnsUdp.Read(adr, (ushort)tagValue.Length), ref tagValue);
                            break;
                    }

                    //做错误信息解析
                    if (tagValue.Code != 0)
                    {
                        string errorMessage = "IP:" + tagName.ToString() + "_" + "Tag:" + tagValue.TagDbAndStartAdr + "_" + "ERROR:" + tagValue.Code.ToString() + "_" + "Tag Read Abnormal";
                        tagValue.Message = errorMessage;
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Read", errorMessage);
                    }
                }
                else
                {
                    // An offline PLC keeps the Undefined preset and returns false, and nothing is
                    // logged on this path.
                    isSuccess = false;
                }
                #endregion 读Tag过程
            }
            else
            {
                #region  数据池中没有设备通讯对象
                // For an unknown tag, only the log entry is written; the caller gets false and the
                // blank TagFormat made at entry.
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "Read", "Device Not Exist:" + tagName);
                #endregion
            }

            #endregion
            return isSuccess;
        }

        #region 读工位质量数据
        /// <summary>
        /// Cache_OpQualityDataList is one level deep here: opNo maps straight to the entry holding
        /// the tag dictionary. That dictionary is refreshed through ReadTagList_Fins2.
        /// </summary>
        private bool ReadTagList_OpQualityDataList(string opNo, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            // There is no try here: a missing opNo or cache key, or a wrong cast, throws to the
            // caller. A failed refresh returns false, with cdData null.
            ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cdTag = (ConcurrentDictionary<string, object>)cdMaster[opNo];
            string startAdr = (string)cdTag[CacheType.TagStartAdr];
            UInt16 maxLength = (ushort)cdTag[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> cdData = (ConcurrentDictionary<string, object>)cdTag[CacheType.TagAdrListTagFormat];
            string ipAddress = OpSeekIp(opNo);

            string errorMessage;
            bool readResult = ReadTagList_Fins2(ref cdData, out errorMessage);

            cdPlcTag = cdData;
            return readResult;
        }

        /// <summary>
        /// Works the same as ReadTagList_OpQualityDataList but takes the entry from
        /// Cache_OpQualityDataList_Qd. It also has no try, so a missing opNo or wrong cast throws
        /// to the caller.
        /// </summary>
        private bool ReadTagList_OpQualityDataListQd(string opNo, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            ConcurrentDictionary<string, object> cdTag = (ConcurrentDictionary<string, object>)cdMaster[opNo];
            string startAdr = (string)cdTag[CacheType.TagStartAdr];
            UInt16 maxLength = (ushort)cdTag[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> cdData = (ConcurrentDictionary<string, object>)cdTag[CacheType.TagAdrListTagFormat];
            string ipAddress = OpSeekIp(opNo);

            string errorMessage;
            bool readResult = ReadTagList_Fins2(ref cdData, out errorMessage);

            cdPlcTag = cdData;
            return readResult;
        }
        #endregion

        #region 按IP读监控列表
        /// <summary>
        /// Cache_IpSeekList is keyed by IP, one level deep. The IP's TagAdrListTagFormat dictionary
        /// is refreshed through ReadTagList_Fins2.
        /// </summary>
        private bool ReadTagList_IpSeekList(string ip, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            // A missing ip throws to the caller. The result of the list refresh is returned, false
            // when cdPlcTag ends up null.
            ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_IpSeekList];
            ConcurrentDictionary<string, object> cdTag = (ConcurrentDictionary<string, object>)cdMaster[ip];
            string startAdr = (string)cdTag[CacheType.TagStartAdr];
            UInt16 maxLength = (ushort)cdTag[CacheType.TagAdrListMaxLength];
            ConcurrentDictionary<string, object> cdData = (ConcurrentDictionary<string, object>)cdTag[CacheType.TagAdrListTagFormat];

            string errorMessage;
            bool readResult = ReadTagList_Fins2(ref cdData, out errorMessage);

            cdPlcTag = cdData;
            return readResult;
        }

        /// <summary>
        /// Does the same two-level lookup as ReadTagList_IpGroupMonitorList, but with direct casts
        /// and a refresh through ReadTagList_Fins2. A wrong type throws InvalidCastException there,
        /// and the catch turns it into false with cdPlcTag null.
        /// </summary>
        private bool ReadTagList_IpGroupMonitorList2(string ip, string groupKey, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            try
            {
                ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> cdSlave = (ConcurrentDictionary<string, object>)cdMaster[ip];
                ConcurrentDictionary<string, object> cdTag = (ConcurrentDictionary<string, object>)cdSlave[groupKey];
                string startAdr = (string)cdTag[CacheType.TagStartAdr];
                UInt16 maxLength = (ushort)cdTag[CacheType.TagAdrListMaxLength];
                ConcurrentDictionary<string, object> cdData = (ConcurrentDictionary<string, object>)cdTag[CacheType.TagAdrListTagFormat];

                string errorMessage;
                bool readResult = ReadTagList_Fins2(ref cdData, out errorMessage);

                cdPlcTag = cdData;
                return readResult;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 按起始地址群读 omron Fins新加
        /// <summary>
        /// Follows the same flow and failure stamping as ReadByte_StartAdr, but the connection for
        /// opNo must be an HslCommunication OmronFinsUdp. A connection of another type makes the
        /// cast below throw, and nothing here catches it.
        /// </summary>
        private bool ReadByte_StartAdr_Udp(string opNo, string startAdr, ushort length, out byte[] buffer, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            buffer = null;

            ConcurrentDictionary<string, object> cdMaster = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> cdSlave = (ConcurrentDictionary<string, object>)cdMaster[opNo];
            ConcurrentDictionary<string, object> cdTag = (ConcurrentDictionary<string, object>)cdSlave[CacheType.TagAdrListTagFormat];

            HslCommunication.Profinet.Omron.OmronFinsUdp omronfins = (HslCommunication.Profinet.Omron.OmronFinsUdp)OpSeekConn(opNo);
            string ms_DeviceType, message;
            if (omronfins == null)
            {
                if (this.isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog
                    (
                        Enum_LogType.Alarm, "Read", "ip error:" + opNo + ",read Address Error:" + startAdr + ",Length=" + length
                    );
                }

                Int32 offlineCode;
                string offlineString;
                ErrorHandler.GetErrorContent(ErrorCode.Offline, out offlineCode, out offlineString);
                // As in ReadByte_StartAdr, a missing connection stamps Offline on every tag but
                // leaves cdPlcTag null.
                foreach (KeyValuePair<string, object> item in cdTag)
                {
                    string key = item.Key;
                    TagFormat ts = (TagFormat)item.Value;
                    ts.TagValue = offlineCode.ToString();
                    ts.Code = offlineCode;
                    ts.Message = offlineString ?? "";
                    ts.IsOnLine = false;
                    cdTag.AddOrUpdate(key.ToString(), ts, (k, v) => ts);
                }
                return false;
            }


            


            //判断IP是否在线
            bool bool_IsLinked = IsOnLinePLC(omronfins.IpAddress);

            if (bool_IsLinked == true)
            {
                HslCommunication.OperateResult<byte[]> byteResults = omronfins.Read(startAdr, length);
                buffer = byteResults.Content;
            }
            else
            {
                buffer = null;
            }


            // An offline PLC and an empty read both report GroupReadOverLength and hand back the
            // stamped dictionary with false.
            if (buffer == null)
            {
                if (this.isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog
                    (
                        Enum_LogType.Alarm, "Read", "ip error:" + opNo + ",read Address Error:" + startAdr + ",Length=" + length
                    );
                }



                Int32 serverCode;
                string serverString;
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out serverCode, out serverString);
                foreach (KeyValuePair<string, object> item in cdTag)
                {
                    string key = item.Key;
                    TagFormat ts = (TagFormat)item.Value;
                    ts.TagValue = serverCode.ToString();
                    ts.Code = serverCode;
                    ts.IsOnLine = false;
                    ts.Message = serverString ?? "";
                    cdTag.AddOrUpdate(key.ToString(), ts, (k, v) => ts);
                }

                cdPlcTag = cdTag;
                return false;
            }
            else
            {

                ms_DeviceType = IpSeekDeviceType(omronfins.IpAddress);
                // Splitting uses the same device-type lookup and CJ2M routine as
                // ReadByte_StartAdr. True again means only that bytes came back.
                BufferSplit.BufferToCD_CJ2M(ms_DeviceType, buffer, ref cdTag, out message);
                cdPlcTag = cdTag;
                return true;
            }


        }
        #endregion
        #endregion





    }
}
