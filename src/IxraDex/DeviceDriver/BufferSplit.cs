/*
 * Turns a raw byte buffer received from a device into decoded values on a dictionary of tag
 * descriptors, with one near-identical converter per device family. Each converter walks the
 * caller's dictionary, casts every entry to TagFormat, picks a decoder from the exact TagType
 * text, reads at an offset derived from the tag's address fields, and records the outcome in
 * TagValue, Code and Message before adding the tag to a fresh dictionary under the same key. The
 * word-addressed converters set their local ReverseBytesTransform to BADC and turn AbsAddrDiff
 * into a byte offset by doubling it. The two Siemens converters keep the transform's default
 * format and use byte offsets straight from Index or IndexBytes. On success the caller's reference
 * is swapped for the fresh dictionary; on an escaping exception it becomes null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OpcBasic;
using System.Collections.Concurrent;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// One static converter per device family. Each walks the tag dictionary, decodes every tag
    /// from recPlcBuffer according to its TagType name, and writes TagValue, Code, Message and
    /// IsOnLine into the tag. A decode failure marks only that tag. A failure outside the per-tag
    /// blocks fails the whole call, nulls the caller's dictionary and writes a log line.
    /// </summary>
    public class BufferSplit
    {
        /// <summary>
        /// Word-addressed converter: offsets come from AbsAddrDiff doubled, except ASCII, which
        /// uses Index.
        /// Returns true even when single tags fail, so read each tag's Code; returns false only
        /// when something outside the per-tag blocks throws.
        /// </summary>
        public static bool BufferToCD_Fins3(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Results go into this fresh dictionary instead of back into cdPlcTag, which is still
            // being enumerated. It replaces the caller's reference only after every tag has been
            // handled, so the caller ends up with either the complete new dictionary or null,
            // never one cut off partway through the loop.
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            // A new transform is built on every call, so its DataFormat setting belongs to this
            // call alone and cannot affect another converter running at the same time on another
            // thread.
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            // BADC is the byte arrangement the transform applies when the multi-byte readers below
            // assemble WORD, DWORD, REAL, ULINT, W and DOUBLE values. The two Siemens converters
            // never set it and decode with the transform's default instead. Changing this line
            // changes every numeric tag this method reads, since there is no per-tag byte order.
            byteTransform.DataFormat = DataFormat.BADC;
            // Everything outside the per-tag try blocks runs under this one handler: the
            // enumeration, the cast to TagFormat, the setters before the switch, and the
            // ErrorHandler calls made inside the inner catch blocks. A throw from any of those
            // abandons the whole call rather than one tag.
            try
            {
                // Enumerating a ConcurrentDictionary takes no lock and is not a snapshot, so
                // entries another thread adds or removes meanwhile may or may not be visited. A
                // null cdPlcTag throws here and lands in the outer catch, which returns false and
                // sets the reference to null.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    // A value that is not a TagFormat throws InvalidCastException here, outside
                    // any per-tag try, so one badly typed entry fails the call for every tag,
                    // including those already converted.
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    // IsOnLine is set before decoding and is not reset when the decode below
                    // fails, so it says nothing about whether this tag's value is good; Code is
                    // the field that carries that.
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    // This empty string is the final TagValue for tags whose type is recognised
                    // but not decoded, and for types that match no case at all.
                    object recValue = "";
                    // A null TagType matches none of the case labels and falls to default, keeping
                    // the empty value and leaving Code and Message as they were.
                    switch (myTagFormat.TagType)
                    {
                        // "21", "LREAL", "LWORD" and "Bit" are listed but decode nothing: such a
                        // tag ends with an empty TagValue, and its Code and Message are not
                        // written by this call, so they keep whatever they held before.
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // The byte offset is the tag's word offset doubled, so AbsAddrDiff
                                // 3 starts the read at byte 6. BitIndex then picks one entry of
                                // the returned bool array; an index past its end throws
                                // IndexOutOfRangeException and the catch below marks only this
                                // tag.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                // On success only the numeric NoError code is kept; the message
                                // text returned with it is discarded and Message is set to the
                                // empty string, so an empty Message goes with every good read.
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                // After a failed read TagValue holds the BuffToDicErr code as
                                // text, a string instead of a bool, so consumers have to test Code
                                // before treating TagValue as a decoded value. Message joins the
                                // handler's text and the exception text with "//".
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD starts at byte AbsAddrDiff * 2, so AbsAddrDiff 10 reads
                                // from byte 20 onward. Any exception from the read is handled by
                                // the catch below and affects only this tag.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // Same failure handling as every decoded type: the error code as
                                // text replaces the value, so TagValue can be a string even for a
                                // WORD tag, and its runtime type differs between a good and a
                                // failed read.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // An Int32 occupies two words, so a DWORD tag at AbsAddrDiff 4
                                // covers bytes 8 to 11; the BADC setting decides how those four
                                // bytes are ordered into the integer.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                // REAL uses the same doubled offset and four-byte span as DWORD
                                // but interprets the bytes as a single-precision float rather than
                                // an integer, so a REAL and a DWORD tag at the same AbsAddrDiff
                                // read the same bytes two ways.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        // LREAL and LWORD are accepted as labels but not decoded; among 64-bit
                        // types this method only produces values for ULINT and DOUBLE.
                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // A UInt64 spans four words, so a ULINT tag at AbsAddrDiff 6 reads
                                // bytes 12 to 19 of the buffer.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // On failure a ULINT tag carries the error code text instead of a
                                // number, and Code is set to the same code as an integer.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                // bufLength is the length of the whole received buffer, not of
                                // this tag, and serves only as an upper bound for the text below.
                                // Because it is read inside this try, a null buffer makes STRING
                                // tags fail here with BuffToDicErr instead of failing the whole
                                // call.
                                int bufLength = recPlcBuffer.Length;
                                // The start is the doubled word offset, as for the numeric types,
                                // and BitIndex, not Length, is the argument passed after the
                                // offset; the bytes are decoded with Encoding.ASCII.
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                // Every NUL is removed wherever it sits, so padding such as
                                // "AB\0\0" becomes "AB" and an embedded NUL is dropped too, with
                                // "A\0B" also becoming "AB".
                                recValue = recValue.ToString().Replace("\0", "");
                                // The cut-off compares with the whole buffer length: with a
                                // 40-byte buffer only text longer than 40 characters is shortened,
                                // to its first 40 characters.
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B reads one byte at the doubled offset, so AbsAddrDiff 7 reads
                                // byte 14, the first byte of that word, and the tag's value is
                                // that single byte.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W reads the same two bytes as WORD but through the unsigned
                                // reader, so bytes forming 0xFFFF become 65535 here where a WORD
                                // tag at the same AbsAddrDiff would give -1.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE covers the same eight bytes a ULINT tag at that offset
                                // would, read as a double-precision float; AbsAddrDiff 6 again
                                // means bytes 12 to 19.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // ASCII is the only type here whose position comes straight from
                                // Index, as a byte offset with no doubling, and whose size comes
                                // from Length; Index 12 with Length 4 takes bytes 12 to 15, the
                                // same range as a DWORD at AbsAddrDiff 6.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                // Encoding.ASCII turns every byte above 0x7F into '?', and unlike
                                // STRING no NUL removal or length cap follows, so padding bytes
                                // stay in the stored value.
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        // Type names the Siemens converters recognise, such as "WSTRING" or
                        // "BOOL#L", are unknown here and end in this branch with the empty value.
                        default:
                            break;
                    }
                    // One assignment after the switch covers all three outcomes: the decoded
                    // value, the error code as text, or the empty string of an undecoded type.
                    myTagFormat.TagValue = recValue;

                    // Each tag keeps its original key in the new dictionary; TryAdd never replaces
                    // an existing entry, so if the enumeration handed over the same key twice the
                    // first value would stay.
                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                // errorMessage stays empty even when some tags failed; per-tag problems are
                // reported only through each tag's Code and Message.
                errorMessage = "";
                // Assigning the ref parameter swaps the caller's variable to the new dictionary;
                // other references to the old dictionary are not touched by this line.
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                // errorMessage receives only the exception text, with none of the ErrorHandler
                // wording the per-tag failures use.
                errorMessage = e.Message;
                // Null instead of a partial result: tags handled before the failure are not
                // returned, so callers must check the return value, or cdPlcTag for null, before
                // reading it.
                cdPlcTag = null;
                // The log entry has a fixed category, a fixed tag text and a prefix, followed by
                // the exception message; whatDevice does not appear in it.
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Follows the same steps as BufferToCD_Fins3 line for line: BADC ordering, AbsAddrDiff * 2
        /// as the byte offset for every decoded type but ASCII, Index and Length for ASCII, and the
        /// same per-tag and whole-call failure handling, so the same buffer and tags give the same
        /// results through either method.
        /// </summary>
        public static bool BufferToCD_Fins2(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Collects the converted tags; it becomes the caller's dictionary only after the loop
            // finishes without an escaping exception, and is dropped otherwise.
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            // Set once before the loop so that every numeric tag of this call is read with the
            // BADC arrangement.
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                // The loop visits the caller's entries in the dictionary's own enumeration order,
                // which is unspecified; each tag is decoded from the buffer alone, so no tag
                // relies on another having been handled first.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    // Casting the stored object is the only type check; a wrong type here fails
                    // every tag of the call, not only this one.
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // Example: AbsAddrDiff 12 and BitIndex 9 read from byte 24 and
                                // take entry 9 of the returned array. If the array has no entry 9,
                                // the indexing throws and the catch below marks the tag with
                                // BuffToDicErr.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // recValue is overwritten with the code's text so that the
                                // assignment after the switch stores the error instead of a
                                // half-read value.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // AbsAddrDiff 0 reads the first two bytes of the buffer; each step
                                // of AbsAddrDiff moves the start by two bytes.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // Tags may overlap: a DWORD at AbsAddrDiff 1 covers bytes 2 to 5,
                                // which include the two bytes a WORD tag at AbsAddrDiff 2 reads,
                                // and both are decoded independently.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                // A REAL tag yields the float built from the four bytes after BADC
                                // reordering; a failure yields the error code text instead.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // No range check precedes the read; any exception it throws is
                                // handled by the catch below and affects only this tag.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                // With a null buffer this line throws NullReferenceException,
                                // which the catch below turns into BuffToDicErr for this tag only.
                                int bufLength = recPlcBuffer.Length;
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                // Replace works on the string form of the decoded text, so the
                                // value stored for a successful STRING tag is a string.
                                recValue = recValue.ToString().Replace("\0", "");
                                // Text can only be shortened here, never padded: a decoded "ABC"
                                // stays "ABC" whatever the buffer length.
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B returns a single byte; a tag at AbsAddrDiff 2 reads byte 4.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 5 reads bytes 10 and 11 as an unsigned 16-bit
                                // value in the range 0 to 65535.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 2 reads bytes 4 to 11, and a ULINT tag at
                                // the same address would read the same eight bytes.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // TransByte with a length takes Length bytes starting at Index;
                                // Index counts bytes, so Index 20 here is the same position as
                                // AbsAddrDiff 10 for the other types.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                // Encoding.ASCII yields one character per byte it is given, so the
                                // stored text has as many characters as strBuffer has bytes, NULs
                                // included.
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    // Every tag reaching this line gets a TagValue, even the types that decode
                    // nothing, which get the empty string.
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                // An empty errorMessage together with true means the loop ran to the end, not that
                // every tag decoded.
                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                // The outer failure hands back the raw exception message, without the ErrorHandler
                // text.
                errorMessage = e.Message;
                // Setting the caller's reference to null discards its dictionary reference as
                // well, so a caller that reuses cdPlcTag needs to supply its tags again after a
                // false result.
                cdPlcTag = null;
                // The category, fixed tag text and prefix are the same as in the other
                // word-addressed converters except BufferToCD_WebApi, so this entry does not by
                // itself say which converter failed.
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Same body as BufferToCD_Fins3: same type names, BADC ordering, doubled AbsAddrDiff
        /// offsets and Index-based ASCII reads. The decoding rules are written out separately in
        /// each converter, so a change to one rule here leaves the other converters as they are.
        /// </summary>
        public static bool BufferToCD_Inovance(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Fresh per call; nothing from a previous call's results carries over into this one.
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            // BADC is fixed here and does not depend on whatDevice.
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                // An empty cdPlcTag skips the loop body and returns true, leaving an empty new
                // dictionary in the caller's reference.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    // The decoder is chosen from TagType alone; the device name plays no part in
                    // the choice.
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // Offsets count from the first byte of recPlcBuffer: AbsAddrDiff 8
                                // with BitIndex 2 reads from byte 16 and takes entry 2 of the
                                // result.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                // The NoError lookup runs for every successful tag, and the
                                // BuffToDicErr lookup for every failed one, so ErrorHandler is
                                // called once per decoded tag whichever way the read goes.
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // The tag is still added to the result after this, so a failed tag
                                // is returned alongside the good ones rather than being dropped.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // AbsAddrDiff 100 reads from byte 200; the received buffer has to
                                // reach that far for the read to yield a value.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // Example: AbsAddrDiff 15 gives byte 30, and the Int32 is built
                                // from bytes 30 to 33 in BADC order.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                // Same span as DWORD at this AbsAddrDiff; only the interpretation
                                // as a float differs.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        // Kept as explicit labels, these types end the same way as an unknown
                        // type: empty TagValue, Code and Message unchanged.
                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // An eight-byte read at AbsAddrDiff 0 uses bytes 0 to 7.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                // Captured before the decode and compared with the text length
                                // after NULs are removed.
                                int bufLength = recPlcBuffer.Length;
                                // As in the other word-addressed converters, STRING passes
                                // BitIndex after the doubled offset.
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                recValue = recValue.ToString().Replace("\0", "");
                                // This branch only changes text that is longer than the entire
                                // received buffer; shorter text passes through unchanged.
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // Unlike the ASCII case, B takes no length and yields a single
                                // byte value per tag.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W and WORD differ only in signedness: the bytes forming 0x8000
                                // read as 32768 here and as -32768 under WORD.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // A DOUBLE at AbsAddrDiff 3 reads bytes 6 to 13.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // Index is not doubled, unlike AbsAddrDiff in every other decoded
                                // case of this method, so moving an ASCII tag by one word means
                                // adding 2 to Index.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                // The decoded text goes into TagValue untrimmed, with any NUL
                                // padding still in it.
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    // Stores the outcome for this tag; a skipped type stores the empty string set
                    // before the switch.
                    myTagFormat.TagValue = recValue;

                    // Keys are carried over unchanged, so lookups by tag name work the same on the
                    // returned dictionary as on the one passed in.
                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                // true means only that no exception escaped the loop; individual tags may still
                // carry BuffToDicErr.
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // From here on the caller holds null, so any later use of cdPlcTag without a null
                // check throws.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Same conversion as BufferToCD_Fins3 for a buffer laid out in 16-bit words: every decoded
        /// type but ASCII starts at AbsAddrDiff * 2, multi-byte values follow BADC order, and
        /// failures are handled per tag unless they escape the inner try blocks.
        /// </summary>
        public static bool BufferToCD_KUKA(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // The only dictionary this method creates; it is either handed back through cdPlcTag
            // or dropped when the outer catch runs.
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                // Each pass handles one tag completely, from cast to insertion, before the next
                // begins.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    // A null or wrongly typed value fails on this line or the next and ends the
                    // whole call through the outer catch.
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // AbsAddrDiff 1 with BitIndex 0 reads from byte 2 and returns
                                // entry 0 of the array.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                // ErrorCode.NoError is turned into its integer code here; the same
                                // call with BuffToDicErr supplies the failure code in the catch.
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // The code's text is never null, so a failed tag always ends with
                                // a non-null TagValue.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD at AbsAddrDiff 9 reads from byte 18.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // DWORD at AbsAddrDiff 20 occupies bytes 40 to 43.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                // The four bytes are put in BADC order before being read as a
                                // float, so a different DataFormat would give a different number
                                // from the same buffer.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at AbsAddrDiff 2 reads bytes 4 to 11.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                // Unlike the Siemens converters, the cap here comes from the
                                // buffer size rather than from a length byte stored ahead of the
                                // text.
                                int bufLength = recPlcBuffer.Length;
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                // Removing NULs can shorten the text, so the length check below
                                // sees the cleaned length.
                                recValue = recValue.ToString().Replace("\0", "");
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B at AbsAddrDiff 4 reads byte 8 and returns that byte alone.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 3 reads bytes 6 and 7.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 10 reads bytes 20 to 27.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // Index and Length are both byte counts: Index 6 with Length 10
                                // takes bytes 6 to 15.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    // The per-tag outcome is now final; nothing later in the iteration changes it.
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // The caller's dictionary reference is cleared even if most tags had already been
                // converted.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// The same decoding as BufferToCD_Fins3 for whatever buffer the caller hands in: BADC
        /// order, doubled AbsAddrDiff offsets, Index and Length for ASCII. Only the text of the log
        /// line in the outer catch differs.
        /// </summary>
        public static bool BufferToCD_WebApi(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // A separate result dictionary means the caller's dictionary gains no entries while it
            // is being enumerated.
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                // The ref parameter is read here and assigned only after the loop, so the loop
                // always enumerates the dictionary the caller passed in.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // AbsAddrDiff 5 with BitIndex 7 reads from byte 10 and takes entry
                                // 7 of the returned array.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // A failed BOOL tag holds the code as text, not false, so a
                                // TagValue of false can only have come from a successful read.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD at AbsAddrDiff 11 reads from byte 22.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // DWORD at AbsAddrDiff 7 starts at byte 14 and ends at byte 17.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                // REAL at AbsAddrDiff 7 uses the same bytes 14 to 17 that a DWORD
                                // tag there would.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at AbsAddrDiff 9 reads bytes 18 to 25.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                // The cap is derived from the buffer, not from the tag, so all
                                // STRING tags in the same call share it.
                                int bufLength = recPlcBuffer.Length;
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                // Stripping NULs runs before the length check, so "HI\0\0\0" is
                                // measured as two characters.
                                recValue = recValue.ToString().Replace("\0", "");
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B at AbsAddrDiff 6 reads byte 12.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 6 reads bytes 12 and 13, the same bytes a WORD
                                // tag there would read as signed.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 1 reads bytes 2 to 9.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // ASCII at Index 3 with Length 5 takes bytes 3 to 7, with no
                                // doubling of Index.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                // Returns true once every entry has been visited, whatever the individual Codes
                // say.
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // Null here replaces the caller's dictionary, so a failed call leaves the caller
                // with no tags at all.
                cdPlcTag = null;
                // Only the prefix text of this log line differs from the other converters; the
                // category, fixed tag text and appended exception message are the same.
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "aaaaaa Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Decodes exactly like BufferToCD_Fins3: BADC ordering, byte offset AbsAddrDiff * 2 for
        /// every decoded type but ASCII, and per-tag error codes, so each unit of AbsAddrDiff
        /// stands for two bytes of the buffer.
        /// </summary>
        public static bool BufferToCD_MudbusTcp(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            // This BADC setting applies to every multi-byte type in this method; there is no
            // per-tag byte order.
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // AbsAddrDiff 40 and BitIndex 15 read from byte 80 and take entry
                                // 15 of the returned array.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                // The numeric code ends up stored twice, as an int in Code and as
                                // text in TagValue.
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD at AbsAddrDiff 40 reads from byte 80.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // DWORD at AbsAddrDiff 40 spans bytes 80 to 83, two consecutive
                                // units of AbsAddrDiff.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                // REAL shares DWORD's four-byte span at the doubled offset.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at AbsAddrDiff 40 spans bytes 80 to 87, four consecutive
                                // units of AbsAddrDiff.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                // The cap is recomputed for every STRING tag but has the same
                                // value each time within one call.
                                int bufLength = recPlcBuffer.Length;
                                // For a STRING tag the BitIndex field carries the value passed
                                // after the offset, so it does not select an entry of a bool array
                                // as it does for BOOL.
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                recValue = recValue.ToString().Replace("\0", "");
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B at AbsAddrDiff 40 reads byte 80.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 40 reads bytes 80 and 81 as unsigned.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 40 reads bytes 80 to 87, the same bytes as
                                // a ULINT tag at that address.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // Index is a raw byte offset, so Index 80 here is where
                                // AbsAddrDiff 40 points for the other types.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // cdPlcTag becomes null and the method returns false together; these two are the
                // signs of a whole-call failure.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Runs the same tag-by-tag decoding as BufferToCD_Fins3, with BADC order, doubled
        /// AbsAddrDiff offsets, Index and Length for ASCII, and the same true, false and null
        /// conventions.
        /// </summary>
        public static bool BufferToCD_Melsec(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                // Nothing in the loop depends on the order tags come out of the dictionary; each
                // tag is decoded from the buffer alone.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // AbsAddrDiff 2 with BitIndex 10 reads from byte 4 and takes entry
                                // 10; if the returned array has no such entry, the tag gets
                                // BuffToDicErr.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD at AbsAddrDiff 25 reads from byte 50.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // DWORD at AbsAddrDiff 25 covers bytes 50 to 53.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at AbsAddrDiff 25 covers bytes 50 to 57.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                int bufLength = recPlcBuffer.Length;
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                // After NUL removal the text may be empty, for instance when every
                                // byte read is zero; that still counts as a successful read, with
                                // Code set from NoError.
                                recValue = recValue.ToString().Replace("\0", "");
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B at AbsAddrDiff 25 reads byte 50.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 25 reads bytes 50 and 51.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 25 reads bytes 50 to 57.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // ASCII at Index 50 with Length 8 takes bytes 50 to 57, the range
                                // a DOUBLE tag at AbsAddrDiff 25 would read.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // The outer catch writes no tag's Code or Message; only errorMessage, the return
                // value and the log show what went wrong.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// The same converter as BufferToCD_Fins3 and BufferToCD_Fins2, with identical type
        /// handling, offsets and failure rules.
        /// </summary>
        public static bool BufferToCD_Fins(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                // Every entry is visited once; the loop does not stop at a failed tag, because
                // each decode's own catch absorbs its exception.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // AbsAddrDiff 50 with BitIndex 1 reads from byte 100 and takes
                                // entry 1.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD at AbsAddrDiff 50 reads from byte 100.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // DWORD at AbsAddrDiff 50 covers bytes 100 to 103.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at AbsAddrDiff 50 covers bytes 100 to 107.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                int bufLength = recPlcBuffer.Length;
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                recValue = recValue.ToString().Replace("\0", "");
                                // Only the start is kept when shortening: Substring(0, bufLength)
                                // drops the end of the text.
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B at AbsAddrDiff 50 reads byte 100.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 50 reads bytes 100 and 101.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 50 reads bytes 100 to 107.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // ASCII at Index 100 with Length 2 takes bytes 100 and 101, the
                                // same bytes as a WORD tag at AbsAddrDiff 50.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Identical to BufferToCD_Fins3 in every case: same type names, doubled AbsAddrDiff
        /// offsets, BADC order, Index and Length for ASCII, and the same return and null
        /// conventions.
        /// </summary>
        public static bool BufferToCD_CJ2M(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            byteTransform.DataFormat = DataFormat.BADC;
            try
            {
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "BOOL":

                            try
                            {
                                // AbsAddrDiff 16 with BitIndex 3 reads from byte 32 and takes
                                // entry 3.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "WORD":    // Int16

                            try
                            {
                                // WORD at AbsAddrDiff 16 reads from byte 32.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32

                            try
                            {
                                // DWORD at AbsAddrDiff 16 covers bytes 32 to 35.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":

                            try
                            {
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at AbsAddrDiff 16 covers bytes 32 to 39.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            try
                            {
                                int bufLength = recPlcBuffer.Length;
                                recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.AbsAddrDiff * 2, myTagFormat.BitIndex, Encoding.ASCII);
                                recValue = recValue.ToString().Replace("\0", "");
                                if (recValue.ToString().Length > bufLength)
                                    recValue = recValue.ToString().Substring(0, bufLength);

                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "Bit":
                            break;

                        case "B":
                            try
                            {
                                // B at AbsAddrDiff 16 reads byte 32.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at AbsAddrDiff 16 reads bytes 32 and 33.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at AbsAddrDiff 16 reads bytes 32 to 39.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.AbsAddrDiff * 2);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // ASCII at Index 32 with Length 16 takes bytes 32 to 47.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }

                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                // Returns true with the new dictionary even if every single tag failed.
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Byte-addressed converter: each tag's offset is Index used as is, with no doubling, and
        /// the transform keeps its default byte arrangement because DataFormat is never set. There
        /// is no clearing step before the switch, so a null buffer goes straight to the decoders.
        /// STRING is the one type that also depends on whatDevice, which selects how many
        /// length-header bytes precede the text.
        /// </summary>
        public static bool BufferToCD_Siemens_Dispersed(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            // Built per call and handed back only on success, as in the word-addressed converters.
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            // No DataFormat is assigned, so WORD, DWORD, REAL, ULINT, W and DOUBLE use the
            // transform's default arrangement rather than BADC.
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            try
            {

                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    // This switch lists no "Bit" case; such tags fall to default with the same
                    // empty result.
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "WORD":    // Int16
                            try
                            {
                                // Index is a byte offset: Index 10 reads from byte 10, where a
                                // word-addressed converter would need AbsAddrDiff 5.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32
                            try
                            {
                                // DWORD at Index 6 covers bytes 6 to 9.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":
                            try
                            {
                                // REAL at Index 6 uses the same bytes 6 to 9 as a DWORD tag at
                                // that offset.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at Index 6 covers bytes 6 to 13.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            // whatDevice is upper-cased before matching, so "siemens_tcp_1200" and
                            // "SIEMENS_TCP_1200" choose the same layout. A null whatDevice throws
                            // here, outside the inner try blocks, and fails the whole call.
                            switch (whatDevice.ToUpper())
                            {
                                // For plain SIEMENS_TCP, and for any name not listed, a STRING tag
                                // is not decoded and keeps the empty value.
                                case "SIEMENS_TCP":
                                    break;
                                case "SIEMENS_TCP_200":
                                    try
                                    {
                                        byte[] byteCount = new byte[1];
                                        // The header is a single byte at Index holding the count
                                        // used to cut the text. Array.Copy throws for an Index
                                        // outside the buffer, which the catch below turns into
                                        // BuffToDicErr.
                                        Array.Copy(recPlcBuffer, myTagFormat.Index, byteCount, 0, 1);
                                        // Convert.ToInt32 of a byte gives 0 to 255, so the cut-off
                                        // is never negative; a count of 0 turns any text into the
                                        // empty string.
                                        int count = Convert.ToInt32(byteCount[0]);
                                        // The text starts one byte after the header, and BitIndex
                                        // is passed after the start offset.
                                        recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.Index + 1, myTagFormat.BitIndex, Encoding.ASCII); //"42 42 42 42 42 42 42 00" - > "BBBBBBBB"
                                        recValue = recValue.ToString().Replace("\0", "");
                                        // Example: header 5 and decoded text "HELLOX" after NUL
                                        // removal gives "HELLO"; text shorter than the count, such
                                        // as "HI" with header 5, is kept whole.
                                        if (recValue.ToString().Length > count)
                                            recValue = recValue.ToString().Substring(0, count);

                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = "";
                                    }
                                    catch (Exception e)
                                    {
                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                        // Any failure in the header copy, the decode or the
                                        // cut-off lands here and marks only this STRING tag.
                                        recValue = iErrCd.ToString();
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = sErrMsg + "//" + e.Message;
                                    }
                                    break;
                                case "SIEMENS_TCP_300":
                                case "SIEMENS_TCP_400":
                                case "SIEMENS_TCP_1200":
                                case "SIEMENS_TCP_1500":
                                    try
                                    {
                                        // These device names use a two-byte header before the
                                        // text, so the text starts at Index + 2.
                                        byte[] byteCount = new byte[2];
                                        Array.Copy(recPlcBuffer, myTagFormat.Index, byteCount, 0, 2);
                                        // Only the second header byte, byteCount[1], sets the
                                        // cut-off; the first is copied but not read.
                                        int count = Convert.ToInt32(byteCount[1]);
                                        recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.Index + 2, myTagFormat.BitIndex, Encoding.ASCII); //"42 42 42 42 42 42 42 00" - > "BBBBBBBB"
                                        recValue = recValue.ToString().Replace("\0", "");
                                        // Example: header bytes 10 and 3 with decoded text
                                        // "ABCDEFG" give "ABC"; header bytes 10 and 0 give the
                                        // empty string.
                                        if (recValue.ToString().Length > count)
                                            recValue = recValue.ToString().Substring(0, count);

                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = "";
                                    }
                                    catch (Exception e)
                                    {
                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                        recValue = iErrCd.ToString();
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = sErrMsg + "//" + e.Message;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;

                        // WSTRING and the two BOOL# variants below are recognised but not decoded;
                        // they end with the empty value.
                        case "WSTRING":

                            break;

                        case "BOOL":
                            try
                            {
                                // BOOL reads at the byte offset Index, so Index 3 with BitIndex 5
                                // reads from byte 3 and takes entry 5 of the returned array.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.Index, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "BOOL#L":
                            break;

                        case "BOOL#SEISEI":
                            break;

                        case "B":
                            try
                            {
                                // B at Index 3 reads byte 3; unlike the word-addressed converters,
                                // odd offsets are reachable here.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at Index 3 reads bytes 3 and 4 as unsigned; 16-bit values need
                                // not start on an even byte here.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at Index 8 reads bytes 8 to 15.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.Index);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // ASCII takes Index and Length as in the other converters; here
                                // that matches how every other type in this method is addressed.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }
                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                return true;
            }
            catch (Exception e)
            {
                // Besides the causes shared with the other converters, a null whatDevice met by a
                // STRING tag ends up here.
                errorMessage = e.Message;
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Same byte-addressed decoding and default byte arrangement as
        /// BufferToCD_Siemens_Dispersed, but offsets come from IndexBytes instead of Index. ASCII
        /// alone still reads from Index and Length, so an ASCII tag's position is set by a
        /// different field than the other types'.
        /// </summary>
        public static bool BufferToCD_Siemens(string whatDevice, byte[] recPlcBuffer, ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
        {
            ConcurrentDictionary<string, object> cdPlcTmp = new ConcurrentDictionary<string, object>();
            // DataFormat is left unset here too, so numeric values follow the transform's default
            // arrangement, unlike the BADC converters above.
            ReverseBytesTransform byteTransform = new ReverseBytesTransform();
            try
            {

                // An empty tag dictionary yields true and an empty result, the same as every
                // converter in the class.
                foreach (KeyValuePair<string, object> tagName in cdPlcTag)
                {
                    if (recPlcBuffer == null)
                    {
                        TagFormat nullTagFormat = (TagFormat)tagName.Value;
                        nullTagFormat.TagValue = "";
                    }
                    string keyName = tagName.Key.ToString();
                    TagFormat myTagFormat = (TagFormat)tagName.Value;
                    myTagFormat.IsOnLine = true;    //올라간 값은 PLC On line이다.
                    object recValue = "";
                    // Matching is on the exact, case-sensitive text of TagType, so "B" and "W"
                    // are separate from "BOOL" and "WORD".
                    switch (myTagFormat.TagType)
                    {
                        case "21":

                            break;

                        case "WORD":    // Int16
                            try
                            {
                                // IndexBytes is taken as a byte offset with no scaling: IndexBytes
                                // 12 reads from byte 12.
                                recValue = byteTransform.TransInt16(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DWORD":   // Int32
                            try
                            {
                                // DWORD at IndexBytes 12 covers bytes 12 to 15.
                                recValue = byteTransform.TransInt32(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "REAL":
                            try
                            {
                                // REAL at IndexBytes 12 uses bytes 12 to 15, read as a float.
                                recValue = byteTransform.TransSingle(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "LREAL":
                            break;

                        case "LWORD":

                            break;

                        case "ULINT":
                            try
                            {
                                // ULINT at IndexBytes 12 covers bytes 12 to 19.
                                recValue = byteTransform.TransUInt64(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "STRING":
                            // The layout for STRING depends on the device name, matched after
                            // upper-casing; a null whatDevice fails the whole call from here
                            // because this switch sits outside the inner try blocks.
                            switch (whatDevice.ToUpper())
                            {
                                // No header is parsed for SIEMENS_TCP or for unlisted names, so
                                // their STRING tags stay empty.
                                case "SIEMENS_TCP":
                                    break;
                                case "SIEMENS_TCP_200":
                                    try
                                    {
                                        byte[] byteCount = new byte[1];
                                        // The one-byte header sits at IndexBytes, and the text
                                        // follows at IndexBytes + 1.
                                        Array.Copy(recPlcBuffer, myTagFormat.IndexBytes, byteCount, 0, 1);
                                        int count = Convert.ToInt32(byteCount[0]);
                                        recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.IndexBytes + 1, myTagFormat.BitIndex, Encoding.ASCII); //"42 42 42 42 42 42 42 00" - > "BBBBBBBB"
                                        recValue = recValue.ToString().Replace("\0", "");
                                        // Example: header 3 and decoded text "ABCDE" give "ABC";
                                        // header 3 and "AB" keep "AB".
                                        if (recValue.ToString().Length > count)
                                            recValue = recValue.ToString().Substring(0, count);

                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = "";
                                    }
                                    catch (Exception e)
                                    {
                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                        recValue = iErrCd.ToString();
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = sErrMsg + "//" + e.Message;
                                    }
                                    break;
                                case "SIEMENS_TCP_300":
                                case "SIEMENS_TCP_400":
                                case "SIEMENS_TCP_1200":
                                case "SIEMENS_TCP_1500":
                                    try
                                    {
                                        byte[] byteCount = new byte[2];
                                        // The two-byte header sits at IndexBytes and the text
                                        // follows at IndexBytes + 2; only the second header byte
                                        // limits the length.
                                        Array.Copy(recPlcBuffer, myTagFormat.IndexBytes, byteCount, 0, 2);
                                        int count = Convert.ToInt32(byteCount[1]);
                                        recValue = byteTransform.TransString(recPlcBuffer, myTagFormat.IndexBytes + 2, myTagFormat.BitIndex, Encoding.ASCII); //"42 42 42 42 42 42 42 00" - > "BBBBBBBB"
                                        recValue = recValue.ToString().Replace("\0", "");
                                        // Example: header bytes 254 and 4 with decoded text
                                        // "PUMP01" give "PUMP".
                                        if (recValue.ToString().Length > count)
                                            recValue = recValue.ToString().Substring(0, count);

                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = "";
                                    }
                                    catch (Exception e)
                                    {
                                        int iErrCd; string sErrMsg;
                                        ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                        recValue = iErrCd.ToString();
                                        myTagFormat.Code = iErrCd;
                                        myTagFormat.Message = sErrMsg + "//" + e.Message;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;

                        case "WSTRING":

                            break;

                        case "BOOL":
                            try
                            {
                                // IndexBytes 0 with BitIndex 7 reads from the first byte of the
                                // buffer and takes entry 7.
                                bool[] rBuffer = byteTransform.TransBool(recPlcBuffer, myTagFormat.IndexBytes, 1);  //byte포맷으로 BOOL을 물리적인 Byte으로 변환
                                recValue = rBuffer[myTagFormat.BitIndex];
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "BOOL#L":
                            break;

                        case "BOOL#SEISEI":
                            break;

                        case "B":
                            try
                            {
                                // B at IndexBytes 5 reads byte 5.
                                recValue = byteTransform.TransByte(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "W":
                            try
                            {
                                // W at IndexBytes 5 reads bytes 5 and 6 as unsigned.
                                recValue = byteTransform.TransUInt16(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "DOUBLE":
                            try
                            {
                                // DOUBLE at IndexBytes 16 reads bytes 16 to 23.
                                recValue = byteTransform.TransDouble(recPlcBuffer, myTagFormat.IndexBytes);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        case "ASCII":
                            try
                            {
                                // This case alone uses Index rather than IndexBytes; Index 4 with
                                // Length 6 takes bytes 4 to 9 whatever IndexBytes holds.
                                byte[] strBuffer = byteTransform.TransByte(recPlcBuffer, myTagFormat.Index, myTagFormat.Length);
                                recValue = Encoding.ASCII.GetString(strBuffer);
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.NoError, out iErrCd, out sErrMsg);
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = "";
                            }
                            catch (Exception e)
                            {
                                int iErrCd; string sErrMsg;
                                ErrorHandler.GetErrorContent(ErrorCode.BuffToDicErr, out iErrCd, out sErrMsg);
                                recValue = iErrCd.ToString();
                                myTagFormat.Code = iErrCd;
                                myTagFormat.Message = sErrMsg + "//" + e.Message;
                            }
                            break;

                        default:
                            break;
                    }
                    myTagFormat.TagValue = recValue;

                    cdPlcTmp.TryAdd(tagName.Key, myTagFormat);
                }
                errorMessage = "";
                cdPlcTag = cdPlcTmp;
                // Success here means the same as in the other converters: no exception escaped,
                // not that every tag decoded.
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // A null result here also covers failures raised by the device-name switch for
                // STRING tags.
                cdPlcTag = null;
                MesMonitorLog.WriteLog(Enum_LogType.Read, "OP1_Receive_Descriminate_PlcCode_Err", "Buff To Dic Conveter Error //" + e.Message);
                return false;
            }
        }
    }
}
