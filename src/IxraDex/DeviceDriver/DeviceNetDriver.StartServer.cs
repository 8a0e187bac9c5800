/*
 * Starts the device-monitoring threads and fills the driver caches they read. LoadCache joins
 * basic tag rows with device rows and keeps only rows whose key is in the device table. It then
 * fills tag caches per channel and per address and stores isDemo in currentReadType, which
 * StartServer reads later. StartServer starts one background thread per address and port from the
 * IP-group monitor cache, choosing the thread routine from the device type that IpSeekDeviceType
 * returns. It then waits delay milliseconds, records each address's online tag value and starts
 * one MaintainDeviceConn thread per address, adding every thread it creates to threadList.
 * ParseDbAddress rewrites a bracketed DB address into a shorter form with an optional bit offset,
 * and TagIDSeekIp reads a tag's IP from the tag cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using OpcBasic;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        /// <summary>
        /// Works in two phases, each with its own try. A failure in the first phase stops thread
        /// creation for the remaining addresses, but the method still sleeps and runs the second
        /// phase. A failure in the second phase only stops the MaintainDeviceConn threads that have
        /// not yet been started.
        /// </summary>
        public void StartServer(int delay)
        {
            this.isExitApp = false;
            try
            {
                // Each value in this cache is a nested ConcurrentDictionary keyed by port. Every
                // (address, port) pair gets its own thread, so an address with three ports gets
                // three threads.
                ConcurrentDictionary<string, object> ncache = DriverCache[CacheType.Cache_IpGroupMonitorList];
                foreach (KeyValuePair<string, object> keyValuePair in ncache)
                {
                    string ncache_Key = keyValuePair.Key.ToString();
                    // currentReadType holds the isDemo value stored by LoadCache. When it is 1, every
                    // address gets MonitorIpGroup whatever its device type, and the type lookup below
                    // is skipped.
                    if (this.currentReadType == 1)
                    {
                        try
                        {
                            // If the value is not a ConcurrentDictionary, the cast throws and the
                            // empty catch moves on to the next address. If an exception is raised
                            // partway through the ports, threads already started for earlier ports
                            // keep running.
                            foreach (KeyValuePair<string, object> keyPort in (ConcurrentDictionary<string, object>)(ncache[ncache_Key]))
                            {
                                string keyPort_Key = keyPort.Key.ToString();
                                // The thread's start object is a two-element list of address then
                                // port; for address A and port P1 the routine receives the list
                                // ["A", "P1"] as an object.
                                List<string> ipPort = new List<string>();
                                ipPort.Add(ncache_Key);
                                ipPort.Add(keyPort_Key);
                                Thread monitorThread = new Thread(new ParameterizedThreadStart(MonitorIpGroup));
                                monitorThread.IsBackground = true;
                                // Every started thread is kept in threadList, so all monitors for
                                // all addresses can be reached from one list.
                                this.threadList.Add(monitorThread);
                                monitorThread.Start(ipPort);
                                // Only the local reference is cleared; the started thread still
                                // holds the list passed to Start.
                                ipPort = null;
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // If IpSeekDeviceType returns null, ToUpper throws and the outer catch
                        // ends the first phase, so no later address gets threads.
                        string typeType = IpSeekDeviceType(ncache_Key);
                        // The address and its type are kept in lastMessage so the outer catch can
                        // log which entry was being handled when it failed.
                        this.lastMessage = ncache_Key + global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20782) + typeType.ToUpper();
                        string deviceType = typeType.ToUpper();
                        ParameterizedThreadStart monitorStart;
                        // The chain is tested top to bottom and the first match wins. Several type
                        // names share one routine: six names lead to MonitorIpGroup and three each
                        // lead to the OpcUa and Qd_Qs routines.
                        if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17680)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17692)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17714)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17726)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17738)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(17752))
                        {
                            monitorStart = MonitorIpGroup;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19266))
                        {
                            monitorStart = MonitorGroupThread_Fins;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19278))
                        {
                            monitorStart = MonitorGroupThread;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19290))
                        {
                            monitorStart = MonitorGroupByAddress;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19304))
                        {
                            monitorStart = ReadPLCThread_ByIpGroup_First;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19318))
                        {
                            monitorStart = ReadPLCThread_ByIpGroup;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19336))
                        {
                            monitorStart = MonitorGroupThread_EIP;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19344))
                        {
                            monitorStart = MonitorIpGroupThread;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19366))
                        {
                            monitorStart = MonitorGroupThread_S7;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(11394)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(11408)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(11418))
                        {
                            monitorStart = MonitorGroupThread_OpcUa;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19382)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19390)
                            || deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19400))
                        {
                            monitorStart = MonitorIpGroupThread_Qd_Qs;
                        }
                        else if (deviceType == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19410))
                        {
                            monitorStart = MonitorIpGroupThread_Qd;
                        }
                        else
                        {
                            // A type matching no name starts no threads for this address and
                            // writes no log entry; the loop goes on to the next address.
                            continue;
                        }

                        try
                        {
                            foreach (KeyValuePair<string, object> portEntry in (ConcurrentDictionary<string, object>)(ncache[ncache_Key]))
                            {
                                string port = portEntry.Key.ToString();
                                List<string> ipPort = new List<string>();
                                ipPort.Add(ncache_Key);
                                ipPort.Add(port);
                                // Built from the delegate chosen above; every other step matches
                                // the branch taken when currentReadType is 1.
                                Thread thread = new Thread(monitorStart);
                                thread.IsBackground = true;
                                this.threadList.Add(thread);
                                thread.Start(ipPort);
                                ipPort = null;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged as an alarm together with lastMessage, which holds the last non-demo
                // address and type reached. Threads already started are not stopped.
                MesMonitorLog.WriteLog(Enum_LogType.Alarm,
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20792) + this.lastMessage +
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(176) + ex.Message);
            }
            // Runs outside both try blocks. A negative delay other than -1 throws
            // ArgumentOutOfRangeException to the caller after the first-phase threads have already
            // started. On a UI thread this call blocks the interface for delay milliseconds.
            Thread.Sleep(delay);
            try
            {
                // A missing IpConnList or DeviceAndParam entry throws here and goes to the second
                // catch, so no MaintainDeviceConn thread is started at all.
                ConcurrentDictionary<string, object> cache_Device = DriverCache[CacheType.Cache_Device];
                ConcurrentDictionary<string, object> mapIpAndPlcIPGroup =
                    (ConcurrentDictionary<string, object>)cache_Device[
                        CacheType.IpConnList];
                ConcurrentDictionary<string, object> mapIPAndItemAddress =
                    (ConcurrentDictionary<string, object>)cache_Device[
                        CacheType.DeviceAndParam];
                // The first pass fills cd_Ip_OnLineTag for every address before the second pass
                // starts any MaintainDeviceConn thread. Those threads can therefore find every address's
                // entry.
                foreach (var item in mapIpAndPlcIPGroup)
                {
                    var onLineTagState = new StringReplacer();
                    var key = item.Key.ToString();
                    // When an address has no entry in the parameter map, the alarm is logged and
                    // shown in a blocking dialog, and the address is skipped; the others go on.
                    if (mapIPAndItemAddress.ContainsKey(key) == false)
                    {
                        var err = global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20858) + key + global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20902);
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm,
                            global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), err);
                        MessageBox.Show(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20920) + err);
                        continue;
                    }

                    // Empty text leaves an empty JObject for GetJsonValue. Text that is not valid
                    // JSON makes JObject.Parse throw; the catch then ends both passes, skipping
                    // every address not yet handled.
                    string json_m = mapIPAndItemAddress[key].ToString();
                    var jO_JsonData = new JObject();
                    if (json_m.Length > 0)
                    {
                        jO_JsonData = JObject.Parse(json_m);
                    }

                    onLineTagState.Value = GetJsonValue(jO_JsonData, global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20972));

                    // A new key gets Value directly. For a key already present,
                    // onLineTagState.Replace is called with the key and the old value, and a fresh
                    // StringReplacer per address carries that address's Value into it.
                    cd_Ip_OnLineTag.AddOrUpdate(key, onLineTagState.Value, onLineTagState.Replace);
                }

                foreach (var item1 in mapIpAndPlcIPGroup)
                {
                    // This check is made again independently, so an address with no parameter
                    // entry raises its alarm and dialog twice, once in each pass.
                    var _Key = item1.Key.ToString();
                    if (mapIPAndItemAddress.ContainsKey(_Key) == false)
                    {
                        var err = global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20858) + _Key + global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20902);
                        MesMonitorLog.WriteLog(Enum_LogType.Alarm,
                            global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444), err);
                        MessageBox.Show(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20920) + err);
                        continue;
                    }

                    var json_ip = mapIPAndItemAddress[_Key].ToString();

                    ParameterizedThreadStart _tsAddTempIP = MaintainDeviceConn;
                    var _tAddTempIP = new Thread(_tsAddTempIP);
                    _tAddTempIP.IsBackground = true;
                    this.threadList.Add(_tAddTempIP);
                    // The address and its JSON are packed into one string joined by a fixed
                    // separator, because a ParameterizedThreadStart takes a single object.
                    var ipAndJson = _Key + global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(18408) + json_ip;
                    _tAddTempIP.Start(ipAndJson);
                }
            }
            catch (Exception ex)
            {
                // Written with the Exception log type and the full exception text, including the
                // stack trace.
                MesMonitorLog.WriteLog(Enum_LogType.Exception, "Method:", "Exception:" + ex);
            }
        }
        /// <summary>
        /// Returns true when every step finishes and false when an exception reaches the outer
        /// catch. Errors in the Qd stage are swallowed by their own catch, so they do not turn the
        /// result false.
        /// </summary>
        public bool LoadCache(DataTable dt_BasicData, DataTable dt_DeviceData, int isDemo, int IsWriteMonitorLog)
        {
            try
            {
                // Removing before adding keeps exactly one OnWriteLog subscription when LoadCache
                // is called more than once.
                E_WriteLog_Invoke -= OnWriteLog;
                E_WriteLog_Invoke += OnWriteLog;
                // A false result only shows a dialog; loading carries on regardless.
                if (!Init.Initialization.Reflex003())
                {
                    MessageBox.Show(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(20994));
                }

                // The join runs on copies, so the caller's tables are unchanged. Reassigning
                // dt_BasicData only changes the local parameter.
                DataTable dataTable =
                    DataTableSelect.LeftJoin(dt_BasicData.Copy(), dt_DeviceData.Copy(),
                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(10026),
                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9364));
                dt_BasicData = dataTable.Copy();
                this.currentReadType = isDemo;
                this.isWriteMonitorLog = IsWriteMonitorLog;
                // ToFileTimeUtc counts 100-nanosecond ticks; the elapsed seconds are derived from
                // these ticks at the end.
                long fileTimeUtc = DateTime.Now.ToFileTimeUtc();
                MesMonitorLog.WriteLog(Enum_LogType.Load,
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444),
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21050));
                // Distinct keys are taken from the original device table, not the joined one. Each
                // key is wrapped on both sides with the same string, and the pieces are joined
                // into one list used inside the Select expression below.
                DataTable devices = DataTableSelect.SelectDistinct(dt_DeviceData,
                    new string[] {global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9364)});
                List<string> deviceKeys = new List<string>();
                for (int i = 0; i < devices.Rows.Count; i++)
                {
                    string deviceKey = devices.Rows[i][global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9364)]
                        .ToString();
                    deviceKeys.Add(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(862) + deviceKey +
                             global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(862));
                }

                string deviceFilter = string.Join(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(176), deviceKeys);
                DataRow[] deviceRows =
                    dt_BasicData.Select(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21126) + deviceFilter +
                                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(1456));
                // DataTable.Select returns an empty array rather than null when nothing matches.
                // When no rows match, no cache is filled, but the method still logs and returns
                // true.
                if (deviceRows != null)
                {
                    if (deviceRows.Length != 0)
                    {
                        // CopyToDataTable throws on an empty sequence, which the length check
                        // above prevents.
                        dt_BasicData = deviceRows.CopyToDataTable<DataRow>();
                        string[] opIpColumns =
                        {
                            global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(7514),
                            global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(10026)
                        };
                        // Rows are distinct on two columns, but each iteration below filters by
                        // the op name alone. An op name paired with two addresses therefore
                        // appears twice, and the same filtered table is passed to both calls each
                        // time.
                        DataTable opIpPairs = DataTableSelect.SelectDistinct(dt_BasicData, opIpColumns);
                        if (opIpPairs.Rows.Count > 0)
                        {
                            for (int j = 0; j < opIpPairs.Rows.Count; j++)
                            {
                                string opName =
                                    opIpPairs.Rows[j][global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(7514)]
                                        .ToString();
                                DataTable dt =
                                    DataTableSelect.SelectTable(dt_BasicData,
                                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21144) + opName +
                                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(862));
                                // For each channel the quality tag list is filled first, then the
                                // tag type and ID data.
                                TagCacheAddQualityDataTagList(dt);
                                LoadChannelOpTagTypeCodeIDTagIDIxradex(dt);
                            }

                            try
                            {
                                for (int k = 0; k < opIpPairs.Rows.Count; k++)
                                {
                                    string opName = opIpPairs.Rows[k][global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(7514)].ToString();
                                    var dataTableChannel = DataTableSelect.SelectTable(dt_BasicData,
                                                global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21144) + opName + global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(862));
                                    // A channel reaches the Qd cache only when more than one row
                                    // matches the filter: one row is skipped, two or more are
                                    // added. An exception here skips the remaining channels in
                                    // this loop but not the rest of LoadCache.
                                    var dtFilter = dataTableChannel.Select(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21158));
                                    if (dtFilter.Length > 1)
                                    {
                                        // The filter is applied again on a copy, so TagCacheAddQualityDataTagList_Qd
                                        // gets a table detached from dataTableChannel.
                                        var dt_second = dataTableChannel.Copy().Select(global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21158)).CopyToDataTable<DataRow>();
                                        TagCacheAddQualityDataTagList_Qd(dt_second);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                        }

                        // Distinct addresses from the filtered rows; each one is used to select
                        // all of that address's rows.
                        string[] ipColumns = {global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(10026)};
                        DataTable ips = DataTableSelect.SelectDistinct(dt_BasicData, ipColumns);
                        if (ips.Rows.Count > 0)
                        {
                            for (int l = 0; l < ips.Rows.Count; l++)
                            {
                                string ip = ips.Rows[l][global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(10026)]
                                    .ToString();
                                DataTable ipTags =
                                    DataTableSelect.SelectTable(dt_BasicData,
                                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19458) + ip +
                                        global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(862));
                                // TagCacheAddDeviceGroupTag receives the key together with its rows, before
                                // LoadChannelIPSeekTagIDIxradex handles the same rows.
                                TagCacheAddDeviceGroupTag(ip, ipTags);
                                LoadChannelIPSeekTagIDIxradex(ipTags);
                            }
                        }

                        // Reached only when the filter matched rows. It receives the distinct pair
                        // and address tables together with the unjoined device data.
                        LoadRunChannelSet_MT4K(opIpPairs, ips, dt_DeviceData);
                    }
                }

                MesMonitorLog.WriteLog(Enum_LogType.Load,
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444),
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21214));
                long endFileTimeUtc = DateTime.Now.ToFileTimeUtc();
                // Integer division truncates to whole seconds: 25,000,000 ticks gives 2.
                string seconds = ((endFileTimeUtc - fileTimeUtc) / 10000000L).ToString();
                MesMonitorLog.WriteLog(Enum_LogType.Load,
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444),
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21290) + seconds +
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21316));
                return true;
            }
            catch (Exception ex)
            {
                // Concatenating ex writes its full ToString, including the stack trace; the caller
                // only sees false.
                MesMonitorLog.WriteLog(Enum_LogType.Error,
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(9444),
                    global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21324) + ex);
                return false;
            }
        }
        /// <summary>
        /// Takes the text after the first ']' and splits it at ',' into a DB part and an offset
        /// part. The DB number is whatever follows the first 'B': "DB12" splits into "D" and "12",
        /// giving 12. The offset part up to '.' is cleaned by two regex patterns, one keeping the
        /// area text and the other the number. The area picks the result: one area appends the bit
        /// after '.' to the result, another returns it through soft_offset, and every other area
        /// gives only the DB number and offset. soft_offset stays 0 except in that second case. A
        /// missing ']', ',' or 'B', or a missing '.' where a bit is read, throws
        /// IndexOutOfRangeException; non-numeric parts throw FormatException.
        /// </summary>
        private string ParseDbAddress(string addressString, out int soft_offset)
        {
            string result = "";
            string dbText = addressString.Split(new char[] {']'})[1].Split(new char[] {','})[0];
            string offsetText = addressString.Split(new char[] {']'})[1].Split(new char[] {','})[1].Split(new char[] {'.'})[0];
            int dbNumber = Convert.ToInt32(dbText.Split(new char[] {'B'})[1]);
            string area = Regex.Replace(
                addressString.Split(new char[] {']'})[1].Split(new char[] {','})[1].Split(new char[] {'.'})[0],
                global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21354),
                "");
            int offset = Convert.ToInt32(
                Regex.Replace(offsetText, global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21370), ""));
            soft_offset = 0;
            if (area == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21388))
            {
                int bit =
                    Convert.ToInt32(
                        addressString.Split(new char[] {']'})[1].Split(new char[] {','})[1].Split(new char[] {'.'})[1]);
                result = global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19650) + dbNumber.ToString() +
                         global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(5590) + offset.ToString() +
                         global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(5590) + bit.ToString();
            }
            else if (area == global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(21394))
            {
                int bitOffset =
                    Convert.ToInt32(
                        addressString.Split(new char[] {']'})[1].Split(new char[] {','})[1].Split(new char[] {'.'})[1]);
                soft_offset = bitOffset;
                result = global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19650) + dbNumber.ToString() +
                         global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(5590) + offset.ToString();
            }
            else
            {
                result = global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(19650) + dbNumber.ToString() +
                         global::T9ceBA7grnU26IGcDIh.wExGJT7j5ui5EYQ9tEG.kvdyvCJPog(5590) + offset.ToString();
            }

            return result;
        }
        /// <summary>
        /// Throws KeyNotFoundException when the tag ID is not cached, InvalidCastException when the
        /// cached value is not a TagFormat, and NullReferenceException when tagID is null.
        /// </summary>
        public static string TagIDSeekIp(string tagID)
        {
            ConcurrentDictionary<string, object> concurrentDictionary =
                DriverCache[CacheType.Cache_Tag];
            return ((TagFormat) concurrentDictionary[tagID.ToString()]).IP;
        }
    }
}
