/*
 * Reads and writes PLC tag values for the driver, using Melsec MC connections for the per-tag read
 * path and Omron FINS connections for writes and block reads. Every entry point resolves its tags
 * from DriverCache: single-tag calls look up one TagFormat in the tag cache, while group, IP and
 * quality-list calls fetch a nested dictionary of tag id to TagFormat and, for Omron block reads,
 * a start address and word count. The Melsec list reader calls the single-tag reader once per id
 * and gathers the results into a new dictionary, whereas the Omron block path reads one run of
 * words and updates the passed dictionary, either by splitting the buffer or by stamping each tag
 * with an error code. Results reach callers through TagValue, Code, Message and IsOnLine on each
 * TagFormat, with a Code of 0 treated as a good read. The Melsec list reader and the Omron
 * block-mode callers return true even when tags fail, so per-tag failure shows only in each Code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using OpcBasic;

using HslCommunication.Profinet.Melsec;
using HslCommunication.Profinet.Omron;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /*
        * 以下为驱动接口函数调用的方法，一般情况下，驱动应按照这样的逻辑进行读、写操作。
        */

        /// <summary>
        /// TagID 读取 单个标签数据 函数
        /// </summary>
        /// <param name="tagId">TagID</param>
        /// <param name="tagFormat">标签对象</param>
        /// <returns></returns>
        private bool ReadTagData(string tagId, out TagFormat tagFormat)
        {

            // Starts false so that a missing tag, an offline PLC or an unmatched type id all
            // return false without a further assignment.
            bool returnValue = false;
            // The out value must be set on every path; a tag id missing from the cache leaves the
            // caller holding default(TagFormat).
            tagFormat = default(TagFormat);


            // The tag cache maps a tag id string to its TagFormat, which carries the read address,
            // the write address, the type id and the length used below.
            ConcurrentDictionary<string, object> DriverCacheTag = DriverCache[CacheType.Cache_Tag];

            if (DriverCacheTag.ContainsKey(tagId.ToString()))
            {
                // The cached TagFormat is the starting point; only TagValue, Code, Message and
                // IsOnLine are changed afterwards.
                tagFormat = (TagFormat)DriverCacheTag[tagId.ToString()];

                string errorMessage;
                int errorCode;
                // Presets the Undefined error so that an unmatched type id or a PLC that is not
                // online still leaves a code in TagValue, Code and Message instead of the cached
                // values.
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out errorCode, out errorMessage);

                tagFormat.TagValue = errorCode.ToString();
                tagFormat.Code = errorCode;
                tagFormat.Message = errorMessage ?? "";


                // The hard cast requires this tag's connection to be a MelsecMcNet; a non-null
                // connection of another type, such as an OmronFinsNet, throws InvalidCastException
                // here, which ReadTagList_Melsec catches.
                MelsecMcNet melsecMcOp = (MelsecMcNet)TagIDSeekConn(tagId);
                if (melsecMcOp == null)
                {
                    // No connection is reported as Offline and IsOnLine is cleared, whereas the
                    // not-online branch below keeps the Undefined preset and the cached IsOnLine.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out errorCode, out errorMessage);
                    tagFormat.TagValue = errorCode.ToString();
                    tagFormat.Code = errorCode;
                    tagFormat.Message = errorMessage ?? "";

                    tagFormat.IsOnLine = false;
                    return false;
                }

                // The online check is keyed by the connection's IpAddress, not by the tag id.
                if (IsOnLinePLC(melsecMcOp.IpAddress))
                {
                    string address = tagFormat.TagDbAndStartAdr;
                    int type = tagFormat.TagTypeID;

                    // TagTypeID picks the typed Melsec read; templatereadtag takes the library
                    // result, fills tagFormat by ref and supplies the return value. STRING and
                    // BYTES narrow Length to ushort, so a Length of 70000 wraps to 4464.
                    switch (type)
                    {
                        case (int)EnumTagTypeID.BOOL: { returnValue = templatereadtag<bool>(melsecMcOp.ReadBool(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.UINT16: { returnValue = templatereadtag<ushort>(melsecMcOp.ReadUInt16(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.DOUBLE: { returnValue = templatereadtag<double>(melsecMcOp.ReadDouble(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.INT16: { returnValue = templatereadtag<short>(melsecMcOp.ReadInt16(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.INT32: { returnValue = templatereadtag<int>(melsecMcOp.ReadInt32(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.FLOAT: { returnValue = templatereadtag<float>(melsecMcOp.ReadFloat(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.STRING: { returnValue = templatereadtag<string>(melsecMcOp.ReadString(address, (ushort)tagFormat.Length), ref tagFormat); } break;
                        case (int)EnumTagTypeID.UINT64: { returnValue = templatereadtag<ulong>(melsecMcOp.ReadUInt64(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.BYTES: { returnValue = templatereadtag<byte[]>(melsecMcOp.Read(address, (ushort)tagFormat.Length), ref tagFormat); } break;
                        // A type id with no case here, BYTE among them, returns false with the
                        // Undefined preset left in place.
                        default: { } break;
                    }


                    // Any nonzero code after the switch, whether from a failed read or the
                    // untouched preset, replaces Message with a summary of tag id, address and
                    // code and sends it to the alarm log; the IP bracket holds the tag id.
                    if (tagFormat.Code != 0)
                    {
                        string showContent = "IP[" + tagId.ToString() + "] ADR[" + tagFormat.TagDbAndStartAdr + "] CODE[" + tagFormat.Code.ToString() + "]";

                        tagFormat.Message = showContent;

                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, strLogName_ERR, showContent);
                    }

                }
                else
                {
                    // A connection that exists but is not online returns false without touching
                    // the PLC.
                    returnValue = false;
                }
            }
            else
            {
                // A missing tag id is only logged; nothing is thrown and the out value stays
                // default(TagFormat).
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, strLogName_ERR, "标签缓存中 无此TagID的定义 Can't Find TagID " + tagId);
            }

            return returnValue;
        }


        /// <summary>
        /// 单批 质量数据 读取 函数
        /// </summary>
        /// <param name="opQualityTagGroup"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadOpQualityTagGroup(string opQualityTagGroup, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            // Set first to satisfy the out contract; it is then replaced by whatever
            // ReadTagList_Melsec leaves in the local.
            cdPlcTag = null;

            //OPQdatalist + 设备质量信息标签的实时值
            ConcurrentDictionary<string, object> qdOpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];
            // Each indexer throws KeyNotFoundException if the group or the tag list key is absent,
            // and each cast throws if the stored object is not a dictionary; nothing in this
            // method catches either.
            ConcurrentDictionary<string, object> cdOpQualityDataList = (ConcurrentDictionary<string, object>)qdOpQualityDataList[opQualityTagGroup];
            ConcurrentDictionary<string, object> TagAdrListTagFormat = (ConcurrentDictionary<string, object>)cdOpQualityDataList[CacheType.TagAdrListTagFormat];
            // The local is passed by ref, so on success it points at the new dictionary built by
            // ReadTagList_Melsec, while the dictionary object held in the cache is not replaced;
            // errorMessage is not used.
            bool readResult = ReadTagList_Melsec(ref TagAdrListTagFormat, out string errorMessage);

            cdPlcTag = TagAdrListTagFormat;

            // A failed read shows up as per-tag error codes inside cdPlcTag; if the list read threw,
            // cdPlcTag is null and false is returned.
            return readResult;
        }


        /// <summary>
        /// 单批 质量数据 读取 函数
        /// </summary>
        /// <param name="opQualityTagGroup"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadOpQualityTagGroupQd(string opQualityTagGroup, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            //第一步骤 先读取PLC探伤信息数据
            ConcurrentDictionary<string, object> cdOpQualityDataList_Qd = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            // Same lookup chain as ReadOpQualityTagGroup but against the Qd cache; an unknown
            // group key throws KeyNotFoundException to the caller.
            ConcurrentDictionary<string, object> qdOpQualityTagGroup_Qd = (ConcurrentDictionary<string, object>)cdOpQualityDataList_Qd[opQualityTagGroup];

            ConcurrentDictionary<string, object> cdOpQualityTagList_Qd = (ConcurrentDictionary<string, object>)qdOpQualityTagGroup_Qd[CacheType.TagAdrListTagFormat];

            // The error text is discarded, so an exception inside the list read shows only as a
            // false return with a null dictionary.
            bool readResult = ReadTagList_Melsec(ref cdOpQualityTagList_Qd, out _);

            cdPlcTag = cdOpQualityTagList_Qd;

            return readResult;
        }



        /// <summary>
        /// 单批PLC每个Tag 读取 函数
        /// </summary>
        /// <param name="ipAdr"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>	
        private bool ReadPlcIpTag(string ipAdr, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            ConcurrentDictionary<string, object> cdIPSeekData = DriverCache[CacheType.Cache_IpSeekList];
            // Keyed by IP address; the entry holds the tag list under TagAdrListTagFormat, and the
            // Omron reader also takes a start address and word count from it.
            ConcurrentDictionary<string, object> qdIpSeek = (ConcurrentDictionary<string, object>)cdIPSeekData[ipAdr];

            ConcurrentDictionary<string, object> cdIpTagData = (ConcurrentDictionary<string, object>)qdIpSeek[CacheType.TagAdrListTagFormat];

            // Returns true once every tag has been tried, even if all of them failed, so callers
            // must check each Code.
            bool readResult = ReadTagList_Melsec(ref cdIpTagData, out string errorMessage2);
            cdPlcTag = cdIpTagData;

            return readResult;
        }


        /// <summary>
        /// 单批PLC每个Tag 读取 函数
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="equipID"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>	
        private bool ReadPlcIpGroupTag(string groupID, string equipID, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            // Unlike the other Melsec group readers, the lookups sit inside try, so an unknown
            // group or equipment id returns false with cdPlcTag null instead of throwing.
            try
            {
                ConcurrentDictionary<string, object> IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> IpGroupData = (ConcurrentDictionary<string, object>)IpGroupMonitorList[groupID];
                // The nesting is group id, then equipment id, then the tag list under
                // TagAdrListTagFormat.
                ConcurrentDictionary<string, object> equipOutputArray = (ConcurrentDictionary<string, object>)IpGroupData[equipID];

                ConcurrentDictionary<string, object> cdMelsecTagArray = (ConcurrentDictionary<string, object>)equipOutputArray[CacheType.TagAdrListTagFormat];
                bool readResult = ReadTagList_Melsec(ref cdMelsecTagArray, out string errorMessage2);

                cdPlcTag = cdMelsecTagArray;

                return readResult;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// 单批PLC 读取 ByTag 函数
        /// </summary>
        /// <param name="cdPlcTag"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool ReadTagList_Melsec(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Results go into a new dictionary, so callers receive it through the ref parameter
            // and the input dictionary itself gains and loses no entries.
            ConcurrentDictionary<string, object> copqual = new ConcurrentDictionary<string, object>();
            try
            {
                // Enumerating a ConcurrentDictionary does not throw when another thread changes
                // it, so this pass may see a mix of older and newer entries.
                foreach (KeyValuePair<string, object> b in cdPlcTag)
                {
                    // 每个设备tag的 id
                    string strID = b.Key.ToString();
                    // 每个设备tag的plc info信息
                    TagFormat tagFormat = (TagFormat)b.Value;

                    // 读取plc的信息
                    _ = ReadTagData(strID, out TagFormat tfNew);

                    // Only the read outcome is copied onto the list's own TagFormat; ReadTagData
                    // works from the tag cache entry for the same id, so the address and type used
                    // come from that cache rather than from this list entry.
                    tagFormat.TagValue = tfNew.TagValue;
                    tagFormat.Code = tfNew.Code;
                    tagFormat.Message = tfNew.Message;
                    // IsOnLine follows the code alone: with tag A read cleanly and tag B lacking a
                    // connection, A gets true and B false, and the method still returns true.
                    tagFormat.IsOnLine = tfNew.Code == 0;
                    copqual.TryAdd(b.Key, tagFormat);
                }

                errorMessage = "";
                // An empty input yields an empty dictionary and a true return.
                cdPlcTag = copqual;
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.ToString();
                // On an exception the ref argument becomes null, so callers that copy it out pass
                // null on to their own caller.
                cdPlcTag = null;
                return false;
            }
        }


        /// <summary>
        /// TagID 写单个数据 函数
        /// </summary>
        /// <param name="ipAdr"></param>
        /// <param name="wordStartAdr"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool WriteTagData(string ipAdr, string wordStartAdr, byte[] data)
        {
            bool returnValue = false;

            // The connection is looked up by IP and must be an OmronFinsNet; a non-null connection
            // of another type throws InvalidCastException, which nothing here catches.
            OmronFinsNet omronFinsNetOp = (OmronFinsNet)IpSeekConn(ipAdr);
            if (omronFinsNetOp == null)
            {
                return false;
            }

            if (IsOnLinePLC(ipAdr) == true)
            {
                // Writes the raw bytes at the given address; only IsSuccess is kept and the
                // library's error text is dropped.
                returnValue = omronFinsNetOp.Write(wordStartAdr, data).IsSuccess;
            }
            else
            {
                returnValue = false;
            }

            return returnValue;
        }


        /// <summary>
        /// TagID 写单个数据 函数
        /// </summary>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        private bool WriteTagData(string tagId, object tagValue)
        {
            bool returnValue = false;

            ConcurrentDictionary<string, object> DriverCacheTag = DriverCache[CacheType.Cache_Tag];
            if (DriverCacheTag.ContainsKey(tagId.ToString()))
            {
                TagFormat tagFormat = (TagFormat)DriverCacheTag[tagId.ToString()];

                // Writes go through OmronFinsNet despite the variable name, so this tag's
                // connection must be that type or the cast throws.
                OmronFinsNet melsecMcOp = (OmronFinsNet)TagIDSeekConn(tagId);
                if (melsecMcOp == null)
                {
                    return false;
                }

                if (IsOnLinePLC(melsecMcOp.IpAddress) == true)
                {
                    // Writes use the separate write address, which may differ from the
                    // TagDbAndStartAdr the readers use.
                    string address = tagFormat.TagDbAndStartAdrWrite;
                    int type = tagFormat.TagTypeID;

                    switch (type)
                    {
                        case (int)EnumTagTypeID.BOOL:
                            bool setOpen = false;
                            // The value is compared as lower-case text, so true, True and TRUE all
                            // match; a null tagValue throws NullReferenceException here.
                            string setOpenStr = tagValue.ToString().ToLower();
                            switch (setOpenStr)
                            {
                                case "1":
                                case "true":
                                    setOpen = true; break;
                                case "0":
                                case "false":
                                    setOpen = false; break;
                                // Any other text, such as yes or 2, returns false without writing.
                                default:
                                    return returnValue;
                            }
                            returnValue = melsecMcOp.Write(address, setOpen).IsSuccess; break;
                        case (int)EnumTagTypeID.BYTE:
                            // Types 17 and 16 are both written as one 16-bit word holding the byte
                            // value; Convert.ToByte throws OverflowException outside 0..255, for
                            // example 300 or -1, and Convert.ToSByte outside -128..127.
                            byte writebyte = Convert.ToByte(tagValue);
                            returnValue = melsecMcOp.Write(address, (short)writebyte).IsSuccess; break;
                        case (int)EnumTagTypeID.UINT16:
                            // Convert rounds a fractional double to the nearest integer with ties
                            // to even, so 3.6 writes 4 and 2.5 writes 2; out-of-range values throw
                            // OverflowException and unparsable strings FormatException, neither
                            // caught in this method.
                            ushort writeuint16 = Convert.ToUInt16(tagValue);
                            returnValue = melsecMcOp.Write(address, writeuint16).IsSuccess; break;
                        case (int)EnumTagTypeID.DOUBLE:
                            // A string value is parsed with the current culture's number format.
                            double writedouble = Convert.ToDouble(tagValue);
                            returnValue = melsecMcOp.Write(address, writedouble).IsSuccess; break;
                        case 16:
                            sbyte writesbyte = Convert.ToSByte(tagValue);
                            returnValue = melsecMcOp.Write(address, (short)writesbyte).IsSuccess; break;
                        case (int)EnumTagTypeID.INT16:
                            short writeint16 = Convert.ToInt16(tagValue);
                            returnValue = melsecMcOp.Write(address, writeint16).IsSuccess; break;
                        case (int)EnumTagTypeID.INT32:
                            int writeint32 = Convert.ToInt32(tagValue);
                            returnValue = melsecMcOp.Write(address, writeint32).IsSuccess; break;
                        case (int)EnumTagTypeID.FLOAT:
                            float writefloat = Convert.ToSingle(tagValue);
                            returnValue = melsecMcOp.Write(address, writefloat).IsSuccess; break;
                        case (int)EnumTagTypeID.STRING:
                            string writestring = Convert.ToString(tagValue);
                            returnValue = melsecMcOp.Write(address, writestring).IsSuccess; break;
                        case (int)EnumTagTypeID.UINT64:
                            ulong writeuint64 = Convert.ToUInt64(tagValue);
                            returnValue = melsecMcOp.Write(address, writeuint64).IsSuccess; break;
                        case (int)EnumTagTypeID.BYTES:
                            // Encoding.ASCII turns each non-ASCII character into a question mark
                            // byte, and the text length alone sets how many bytes are written,
                            // whatever the tag's Length.
                            byte[] writebyt = Encoding.ASCII.GetBytes(tagValue.ToString());
                            returnValue = melsecMcOp.Write(address, writebyt).IsSuccess; break;

                        // An unknown type writes nothing and returns false.
                        default: { } break;
                    }
                }
                else
                {
                    returnValue = false;
                }
            }
            else
            {
                // A missing tag id is logged under the write log type and returns false.
                MesMonitorLog.WriteLog(Enum_LogType.Write, strLogName_ERR, "标签缓存中 无此TagID的定义 Can't Find TagID " + tagId);
            }
            return returnValue;
        }


        /// <summary>
        /// TagID 读取 单个标签数据 函数 (Omron)
        /// </summary>
        /// <param name="tagId">TagID</param>
        /// <param name="tagFormat">标签对象</param>
        /// <returns></returns>
        private bool ReadTagData_Omron(string tagId, out TagFormat tagFormat)
        {
            bool returnValue = false;
            tagFormat = default(TagFormat);

            ConcurrentDictionary<string, object> DriverCacheTag = DriverCache[CacheType.Cache_Tag];

            if (DriverCacheTag.ContainsKey(tagId.ToString()))
            {
                tagFormat = (TagFormat)DriverCacheTag[tagId.ToString()];

                string errorMessage;
                int errorCode;
                ErrorHandler.GetErrorContent(ErrorCode.Undefined, out errorCode, out errorMessage);

                tagFormat.TagValue = errorCode.ToString();
                tagFormat.Code = errorCode;
                tagFormat.Message = errorMessage ?? "";

                // Same flow as ReadTagData, except that the tag's connection must be an
                // OmronFinsNet.
                OmronFinsNet omronFinsNetOp = (OmronFinsNet)TagIDSeekConn(tagId);
                if (omronFinsNetOp == null)
                {
                    // Here a missing connection sets the Offline code but leaves IsOnLine as
                    // cached.
                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out errorCode, out errorMessage);
                    tagFormat.TagValue = errorCode.ToString();
                    tagFormat.Code = errorCode;
                    tagFormat.Message = errorMessage ?? "";
                    return false;
                }

                if (IsOnLinePLC(omronFinsNetOp.IpAddress))
                {
                    string address = tagFormat.TagDbAndStartAdr;
                    int type = tagFormat.TagTypeID;

                    // Same type dispatch as the Melsec reader, with Length narrowed to ushort for
                    // STRING and BYTES in the same way.
                    switch (type)
                    {
                        case (int)EnumTagTypeID.BOOL: { returnValue = templatereadtag<bool>(omronFinsNetOp.ReadBool(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.UINT16: { returnValue = templatereadtag<ushort>(omronFinsNetOp.ReadUInt16(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.DOUBLE: { returnValue = templatereadtag<double>(omronFinsNetOp.ReadDouble(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.INT16: { returnValue = templatereadtag<short>(omronFinsNetOp.ReadInt16(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.INT32: { returnValue = templatereadtag<int>(omronFinsNetOp.ReadInt32(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.FLOAT: { returnValue = templatereadtag<float>(omronFinsNetOp.ReadFloat(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.STRING: { returnValue = templatereadtag<string>(omronFinsNetOp.ReadString(address, (ushort)tagFormat.Length), ref tagFormat); } break;
                        case (int)EnumTagTypeID.UINT64: { returnValue = templatereadtag<ulong>(omronFinsNetOp.ReadUInt64(address), ref tagFormat); } break;
                        case (int)EnumTagTypeID.BYTES: { returnValue = templatereadtag<byte[]>(omronFinsNetOp.Read(address, (ushort)tagFormat.Length), ref tagFormat); } break;
                        default: { } break;
                    }

                    if (tagFormat.Code != 0)
                    {
                        string showContent = "IP[" + tagId.ToString() + "] ADR[" + tagFormat.TagDbAndStartAdr + "] CODE[" + tagFormat.Code.ToString() + "]";

                        tagFormat.Message = showContent;

                        MesMonitorLog.WriteLog(Enum_LogType.Alarm, strLogName_ERR, showContent);
                    }
                }
                else
                {
                    returnValue = false;
                }
            }
            else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, strLogName_ERR, "标签缓存中 无此TagID的定义 Can't Find TagID " + tagId);
            }

            return returnValue;
        }


        /// <summary>
        /// 单批 质量数据 读取 函数 (Omron)
        /// </summary>
        /// <param name="checkTagMode"></param>
        /// <param name="opQualityTagGroup"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadOpQualityTagGroup_Omron(bool checkTagMode, string opQualityTagGroup, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            ConcurrentDictionary<string, object> cdOpQualityDataList = DriverCache[CacheType.Cache_OpQualityDataList];
            ConcurrentDictionary<string, object> qdOpQualityTagGroup = (ConcurrentDictionary<string, object>)cdOpQualityDataList[opQualityTagGroup];

            // The unboxing casts require exactly a boxed string and a boxed ushort; a word count
            // stored as a boxed int would throw InvalidCastException.
            string opQualityWordStartAdr = (string)qdOpQualityTagGroup[CacheType.TagStartAdr];
            ushort opQualityWordLength = (ushort)qdOpQualityTagGroup[CacheType.TagAdrListMaxLength];

            ConcurrentDictionary<string, object> cdOpQualityTagList = (ConcurrentDictionary<string, object>)qdOpQualityTagGroup[CacheType.TagAdrListTagFormat];

            // The IP for the block read is resolved from the group id; it is needed only when
            // checkTagMode is false.
            string opQualityIp = OpSeekIp(opQualityTagGroup);
            bool readResult = true;
            // checkTagMode chooses per-tag reads through ReadTagList_CJ2M, whose result is
            // returned, or one block read of the D area, whose result is ignored so the method
            // returns true.
            if (checkTagMode)
            {
                readResult = ReadTagList_CJ2M(ref cdOpQualityTagList, out string errorMessage);
            }
            else
            {
                // The dictionary passed by ref is the cached tag list object itself, so when the
                // block read fails the error codes are written straight into the cache.
                ReadTagBufferToCD(opQualityIp, "D", opQualityWordStartAdr, opQualityWordLength, ref cdOpQualityTagList);
            }

            cdPlcTag = cdOpQualityTagList;

            return readResult;
        }


        /// <summary>
        /// 单批 探伤数据 读取 函数 (Omron)
        /// </summary>
        /// <param name="checkTagMode"></param>
        /// <param name="opQualityTagGroup"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadOpQualityTagGroupQd_Omron(bool checkTagMode, string opQualityTagGroup, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            ConcurrentDictionary<string, object> cdOpQualityDataList_Qd = DriverCache[CacheType.Cache_OpQualityDataList_Qd];
            // Same shape as the quality reader above, but against the Qd cache; an unknown group
            // key throws to the caller.
            ConcurrentDictionary<string, object> qdOpQualityTagGroup_Qd = (ConcurrentDictionary<string, object>)cdOpQualityDataList_Qd[opQualityTagGroup];

            string opQualityWordStartAdr_Qd = (string)qdOpQualityTagGroup_Qd[CacheType.TagStartAdr];
            ushort opQualityWordLength_Qd = (ushort)qdOpQualityTagGroup_Qd[CacheType.TagAdrListMaxLength];

            ConcurrentDictionary<string, object> cdOpQualityTagList_Qd = (ConcurrentDictionary<string, object>)qdOpQualityTagGroup_Qd[CacheType.TagAdrListTagFormat];

            string opQualityIp = OpSeekIp(opQualityTagGroup);
            bool readResult = true;
            // As above, only the per-tag mode can return false; block mode reports failure solely
            // through each tag's Code.
            if (checkTagMode)
            {
                readResult = ReadTagList_CJ2M(ref cdOpQualityTagList_Qd, out string errorMessage);
            }
            else
            {
                ReadTagBufferToCD(opQualityIp, "D", opQualityWordStartAdr_Qd, opQualityWordLength_Qd, ref cdOpQualityTagList_Qd);
            }

            cdPlcTag = cdOpQualityTagList_Qd;

            return readResult;
        }


        /// <summary>
        /// 单批PLC每个Tag 读取 函数 (Omron)
        /// </summary>
        /// <param name="checkTagMode"></param>
        /// <param name="ipAdr"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadPlcIpTag_Omron(bool checkTagMode, string ipAdr, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;

            ConcurrentDictionary<string, object> cdIPSeekData = DriverCache[CacheType.Cache_IpSeekList];
            // An IP missing from the seek list throws KeyNotFoundException, which this method does
            // not catch.
            ConcurrentDictionary<string, object> qdIpSeek = (ConcurrentDictionary<string, object>)cdIPSeekData[ipAdr];

            string wordStartAdr = (string)qdIpSeek[CacheType.TagStartAdr];
            ushort wordLength = (ushort)qdIpSeek[CacheType.TagAdrListMaxLength];

            ConcurrentDictionary<string, object> cdIpTagData = (ConcurrentDictionary<string, object>)qdIpSeek[CacheType.TagAdrListTagFormat];

            bool readResult = true;
            if (checkTagMode)
            {
                readResult = ReadTagList_CJ2M(ref cdIpTagData, out string errorMessage);
            }
            else
            {
                // The IP key serves both as the cache key and as the connection key for the block
                // read.
                ReadTagBufferToCD(ipAdr, "D", wordStartAdr, wordLength, ref cdIpTagData);
            }

            cdPlcTag = cdIpTagData;

            return readResult;
        }


        /// <summary>
        /// 单批PLC每个Tag 读取 函数 (Omron)
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="equipID"></param>
        /// <param name="cdPlcTag"></param>
        /// <returns></returns>
        private bool ReadPlcIpGroupTag_Omron(string groupID, string equipID, out ConcurrentDictionary<string, object> cdPlcTag)
        {
            cdPlcTag = null;
            try
            {
                ConcurrentDictionary<string, object> IpGroupMonitorList = DriverCache[CacheType.Cache_IpGroupMonitorList];
                ConcurrentDictionary<string, object> IpGroupData = (ConcurrentDictionary<string, object>)IpGroupMonitorList[groupID];
                ConcurrentDictionary<string, object> equipOutputArray = (ConcurrentDictionary<string, object>)IpGroupData[equipID];

                string wordStartAdr = (string)equipOutputArray[CacheType.TagStartAdr];
                ushort wordLength = (ushort)equipOutputArray[CacheType.TagAdrListMaxLength];

                ConcurrentDictionary<string, object> cdOmronTagArray = (ConcurrentDictionary<string, object>)equipOutputArray[CacheType.TagAdrListTagFormat];
                // The group id, not an IP, is passed as the connection key, so this read finds a
                // connection only when IpSeekConn resolves that id.
                ReadTagBufferToCD(groupID, "D", wordStartAdr, wordLength, ref cdOmronTagArray);

                cdPlcTag = cdOmronTagArray;

                // Returns true whatever the block read reports; only a failed lookup or cast
                // reaches the catch.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        /* ***********************
        * 内部调用函数
        * ***********************/

        /// <summary>
        /// 批量RW调用  Omron 缓存方式
        /// </summary>
        /// <param name="ipAdr">PLC IP</param>
        /// <param name="tableName">PLC区域名</param>
        /// <param name="wordStartAdr">PLC开始地址</param>
        /// <param name="wordLength">PLC读取标签的最大长度</param>
        /// <param name="cdTag2Format">读取TAG结果集</param>
        private bool ReadTagBufferToCD(string ipAdr, string tableName, string wordStartAdr, ushort wordLength, ref ConcurrentDictionary<string, object> cdTag2Format)
        {

            // Stays null unless the PLC is online and the read yields content, so an offline PLC
            // and a failed read both take the error path below.
            byte[] rByteArray = null;

            OmronFinsNet omronFinsNetOp = (OmronFinsNet)IpSeekConn(ipAdr);
            if (omronFinsNetOp == null)
            {
                // Logging here happens only when isWriteMonitorLog equals 1.
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, strLogName_ERR, "[CheckLog] Can't find connection IP " + ipAdr + " by read PLC Tag Buffer " + tableName);
                }

                // Each tag is stamped Offline and written back with AddOrUpdate while the loop
                // enumerates, which ConcurrentDictionary allows without throwing.
                foreach (KeyValuePair<string, object> kv in cdTag2Format)
                {
                    string key = kv.Key;
                    TagFormat tagFormat = (TagFormat)kv.Value;

                    ErrorHandler.GetErrorContent(ErrorCode.Offline, out int errorCode, out string errorMessage);

                    tagFormat.TagValue = errorCode.ToString();
                    tagFormat.Code = errorCode;
                    tagFormat.Message = errorMessage ?? "";

                    tagFormat.IsOnLine = false;
                    // Stores the modified TagFormat under the same key; the update lambda ignores
                    // the old value and returns this iteration's copy.
                    _ = cdTag2Format.AddOrUpdate((key.ToString()), tagFormat, (k, v) => tagFormat);
                }

                return false;
            }

            if (IsOnLinePLC(ipAdr) == true)
            {
                // The length counts 16-bit words, so 50 words come back as 100 bytes for the
                // splitter.
                HslCommunication.OperateResult<byte[]> ReadD = omronFinsNetOp.Read(wordStartAdr, wordLength);
                // Only Content is kept; a failed read leaves it null, and the library's error text
                // is dropped.
                rByteArray = ReadD.Content;
            }

            if (rByteArray == null)
            {
                if (isWriteMonitorLog == 1)
                {
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, strLogName_ERR, "[CheckLog] [Offline Or TimeOut] IP " + ipAdr + " by read PLC Tag Buffer " + tableName);
                }

                // One code is fetched before the loop and applied to every tag;
                // GroupReadOverLength is used both for a PLC that is not online and for a failed
                // read.
                ErrorHandler.GetErrorContent(ErrorCode.GroupReadOverLength, out int errorCode, out string errorMessage);
                foreach (KeyValuePair<string, object> kv in cdTag2Format)
                {
                    string key = kv.Key;
                    TagFormat tagFormat = (TagFormat)kv.Value;

                    tagFormat.TagValue = errorCode.ToString();
                    tagFormat.Code = errorCode;
                    tagFormat.Message = errorMessage ?? "";

                    tagFormat.IsOnLine = false;
                    _ = cdTag2Format.AddOrUpdate((key.ToString()), tagFormat, (k, v) => tagFormat);
                }

                return false;
            }
            else
            {
                // The IP's device type is passed to the splitter, which fills the tags from the
                // byte buffer through the ref dictionary; resultMessage is ignored and true is
                // returned.
                string ipDeviceType = IpSeekDeviceType(ipAdr);
                BufferSplit.BufferToCD_CJ2M(ipDeviceType, rByteArray, ref cdTag2Format, out string resultMessage);
                return true;
            }
        }
    }
}
