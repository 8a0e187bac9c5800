/*
 * Raises tag-value and PLC-state notifications for the driver and runs its shutdown.
 * First_TagMonitor copies the tags flagged IsMonitor == 1 from the tag cache into staticCache and
 * starts a background sweep that calls ReadTagValue on each tag until every one has been read
 * once. Tag values reach subscribers as CustomeEvetnArgs built from a TagFormat and sent through
 * InvokeTagData(e), which raises TagDataOnChange. The string overload of InvokeTagData and PushTag
 * build the same arguments from the cached format or from a pair of formats. StopServer sets
 * isExitApp, which ends the sweep at its next check, then aborts worker threads and marks each IP
 * in the connection list offline, raising PlcStateEvent for each.
 */
using OpcBasic;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        #region 事件

        /// <summary>
        /// Handlers are kept in mesDelegateClassHandle; InvokeTagData(e) is the one place in this
        /// file that raises it.
        /// </summary>
        public event DelegateClassHandle TagDataOnChange
        {
            add { mesDelegateClassHandle += value; }
            remove { mesDelegateClassHandle -= value; }
        }

        /// <summary>
        /// Handlers go into appExitDoDel, which StopServer raises with OnLine false for each IP it
        /// closes.
        /// </summary>
        public event PlcStateEventHandle PlcStateEvent
        {
            add { appExitDoDel += value; }
            remove { appExitDoDel -= value; }
        }

        public event Action<Enum_LogType, string, string> E_WriteLog
        {
            add { writeLogAction += value; }
            remove { writeLogAction -= value; }
        }

        #endregion

        #region 获取驱动缓存
        /// <summary>
        /// 获取驱动缓存
        /// </summary>
        public ConcurrentDictionary<string, ConcurrentDictionary<string, object>> GetDriverCache()
        {
            // Returns the live cache itself, not a copy, so changes a caller makes are seen by the
            // driver, and the reverse.
            return DriverCache;
        }
        #endregion

        #region 第一次;

        /// <summary>
        /// 第1次标签监视
        /// </summary>
        public void First_TagMonitor()
        {
            try
            {
                MesMonitorLog.WriteLog(Enum_LogType.Tips, "DRV", "初始化第1次标签值监视");
                // The indexer throws KeyNotFoundException if the tag cache has not been added yet;
                // the catch below logs it and no sweep starts.
                var cdTag = DriverCache[CacheType.Cache_Tag];
                // staticCache is replaced on each call; a sweep task already running reads the
                // field on every pass, so it moves on to the new set as well.
                staticCache = new ConcurrentDictionary<string, object>();
                foreach (var keyValuePair in cdTag)
                {
                    var tagKey = keyValuePair.Key;
                    var tagFormat = (TagFormat)(keyValuePair.Value);
                    // Only tags flagged for monitoring join the set, and each starts with
                    // IsFirstValue 0, meaning not yet read.
                    if (tagFormat.IsMonitor == 1)
                    {
                        tagFormat.IsFirstValue = 0;
                        // The update lambda returns tagFormat, because an assignment expression
                        // yields the assigned value, so a repeated key keeps the latest format.
                        staticCache.AddOrUpdate(tagKey, tagFormat, (newKay, oldValue) => oldValue = tagFormat);
                    }
                }
                // The retry loop runs on its own task so the caller returns at once. Errors inside
                // the loop are logged there and never reach the catch below.
                new TaskFactory().StartNew(First_TarMonitor_Task);
            }
            catch (Exception ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DRV", "启动第1次监视出错:" + ex.Message);
            }
        }

        /// <summary>
        /// 第1次标签监视
        /// </summary>
        private void First_TarMonitor_Task()
        {
            // Runs until every tag marked for monitoring has been read once, sweeping the set
            // every 2000 ms, or until StopServer sets isExitApp.
            while (!isExitApp)
            {
                try
                {
                    //先检查是否全部监视一次
                    var ico = 0;
                    // Counts the tags still waiting for their first read; with an empty set, or
                    // once all are read, ico stays 0 and the task ends.
                    foreach (var keyValuePair in staticCache)
                    {
                        var tagFormat = (TagFormat)(keyValuePair.Value);
                        if (tagFormat.IsFirstValue == 0) ico++;

                    }
                    if (ico < 1)
                    {
                       // Returning from inside the try skips the sleep, so the task ends at once.
                       return;
                    }

                    foreach (var keyValuePair in staticCache)
                    {
                        var tagKey = keyValuePair.Key;
                        var tagFormat = (TagFormat)(keyValuePair.Value);
                        if (tagFormat.IsFirstValue == 0 )
                        {
                            // A failed read leaves IsFirstValue at 0, so the tag is tried again on
                            // the next sweep 2000 ms later. For example, with three pending tags
                            // of which one read fails, the next pass counts ico = 1 and reads only
                            // that tag.
                            var bRead = ReadTagValue(tagFormat);
                            if (bRead)
                            {
                                //修改1次监视信息
                                tagFormat.IsFirstValue = 1;
                                // Writing the format back with IsFirstValue 1 removes it from the
                                // count on the next pass; ToString returns the same key string.
                                staticCache.AddOrUpdate(tagKey.ToString(), tagFormat, (newKay, oldValue) => oldValue = tagFormat);
                            }

                        }

                    }
                }
                catch (Exception ex)
                {
                    // An error ends the rest of this pass but not the loop; tags not reached keep
                    // IsFirstValue 0 and are retried.
                    MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DRV", "第1次监视出错:" + ex.Message);
                }
                // The sleep sits outside the try, so a failing pass still waits before the next
                // one.
                Thread.Sleep(2000);
                
            }
        }

        #endregion

        #region 读取标签值
        /// <summary>
        /// 读取标签值
        /// </summary>
        /// <param name="tagFormat">传入标签格式</param>
        /// <returns></returns>
        private bool ReadTagValue(TagFormat tagFormat)
        {
            var bRead = false;
            object valueOut;
            // ReadPLC reports success by its return value; on false nothing is raised and false
            // goes back to the sweep, which retries the tag.
            bRead = ReadPLC(tagFormat.TagID, out valueOut);

            if (bRead)
            {
                //给页面赋值
                DeviceDriver_BasicData.CustomeEvetnArgs e = new DeviceDriver_BasicData.CustomeEvetnArgs();
                e.TagID = tagFormat.TagID;//ID
                // TagKey is set to TagID rather than to the cache key, as in the other builders in
                // this file.
                e.TagKey = tagFormat.TagID;//ID
                e.TagName = tagFormat.TagName;//标签名称
                e.OpName = tagFormat.OpName;
                e.DataDources = tagFormat.DataSources;
                e.TagTypeCodeID = tagFormat.TagTypeCodeID;//数据类型码
                // TagType gets the type code and TagValueType the type ID, while TagTypeActual
                // carries the format's TagType.
                e.TagType = tagFormat.TagTypeCodeID;//数据类型码
                e.TagValue = valueOut;//值
                // The timestamp is the local time of the read, formatted to milliseconds.
                e.TimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");//时间
                e.TagQuality = "";//质量戳
                e.TagTypeActual = tagFormat.TagType;
                e.TagTypeID = tagFormat.TagTypeID;
                e.TagValueType = tagFormat.TagTypeID;
                e.IsSaveToSql = tagFormat.IsSaveToSql;
                e.IsWebSocket = tagFormat.IsWebSocket;
                // IsFirstValue 1 marks this as a first-read value; the format itself still holds 0
                // until the sweep writes it back.
                e.IsFirstValue = 1;

                e.ShaftID = tagFormat.ShaftID;
                e.ItemName = tagFormat.ItemName;
                e.Unit = tagFormat.Unit;
                e.TagItemOrderBy = tagFormat.TagItemOrderBy;
                e.TagOrderBy = tagFormat.TagOrderBy;
                e.TagValueDown = tagFormat.TagValueDown;
                e.TagValeNormal = tagFormat.TagValeNormal;
                e.TagValueUp = tagFormat.TagValueUp;
                e.IsGoodBad = tagFormat.IsGoodBad;
                e.IsMonitor = tagFormat.IsMonitor;
                // TagKeepTime, TagValueBefore and TimeStampBefore are not filled here, unlike the
                // string overload and PushTag.
                e.TagProperty = tagFormat.TagProperty;

                //触发服务器数据变化事件
                InvokeTagData(e);

            }

            return bRead;
        }
        #endregion
      
        #region 传递标签监视数据
        /// <summary>
        /// 传递标签监视数据
        /// </summary>
        /// <param name="e"></param>
        public void InvokeTagData(DeviceDriver_BasicData.CustomeEvetnArgs e)
        {
            // With no subscribers the value is dropped silently; handlers run on the caller's
            // thread, so the sweep task waits for them.
            if (mesDelegateClassHandle != null)
            {
                mesDelegateClassHandle.Invoke(this, e);
            }

        }
        #endregion

        #region 传递标签监视数据
        /// <summary>
        /// 传递标签监视数据
        /// </summary>
        public void InvokeTagData(string tagID, object tagValue)
        {
            //获取标签格式
            var cdTag = DriverCache[CacheType.Cache_Tag];
            // An unknown tag ID raises nothing and is only logged as an alarm.
            if (cdTag.ContainsKey(tagID))
            {
                // The cached format supplies every field except the value and the new timestamp;
                // it is not updated here, so its TimeStamp and TagValueBefore stay as other code
                // left them.
                var tagFormat = (TagFormat)cdTag[tagID];

                //保存当前时间
                var tempTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

                //保存上一次时间
                var timeBefore = tagFormat.TimeStamp;

                //给页面赋值
                DeviceDriver_BasicData.CustomeEvetnArgs newValue = new DeviceDriver_BasicData.CustomeEvetnArgs();
                newValue.TagID = tagFormat.TagID;//ID
                newValue.TagKey = tagFormat.TagID;//ID
                newValue.TagName = tagFormat.TagName;//标签名称
                newValue.OpName = tagFormat.OpName;
                newValue.DataDources = tagFormat.DataSources;
                newValue.TagTypeCodeID = tagFormat.TagTypeCodeID;//数据类型码
                newValue.TagType = tagFormat.TagTypeCodeID;//数据类型码
                newValue.TagValue = tagValue;//值
                newValue.TimeStamp = tempTimeStamp;//时间
                newValue.TagQuality = "";//质量戳
                newValue.TagTypeActual = tagFormat.TagType;
                newValue.TagTypeID = tagFormat.TagTypeID;
                newValue.TagValueType = tagFormat.TagTypeID;
                newValue.IsSaveToSql = tagFormat.IsSaveToSql;
                newValue.IsWebSocket = tagFormat.IsWebSocket;
                // IsFirstValue 0 marks a value that did not come from the first-read sweep.
                newValue.IsFirstValue = 0;

                newValue.ShaftID = tagFormat.ShaftID;
                newValue.ItemName = tagFormat.ItemName;
                newValue.Unit = tagFormat.Unit;
                newValue.TagItemOrderBy = tagFormat.TagItemOrderBy;
                newValue.TagOrderBy = tagFormat.TagOrderBy;
                newValue.TagValueDown = tagFormat.TagValueDown;
                newValue.TagValeNormal = tagFormat.TagValeNormal;
                newValue.TagValueUp = tagFormat.TagValueUp;
                newValue.IsGoodBad = tagFormat.IsGoodBad;
                newValue.IsMonitor = tagFormat.IsMonitor;
                newValue.TagProperty = tagFormat.TagProperty;

                newValue.TagKeepTime = tagFormat.TagKeepTime;
                newValue.TagValueBefore = tagFormat.TagValueBefore;
                // TimeStampBefore is the format's stored TimeStamp, read before the event is
                // built, so a receiver gets the previous time next to TagValueBefore.
                newValue.TimeStampBefore = timeBefore;
                 //触发服务器数据变化事件
                InvokeTagData(newValue);
            }
             else
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DRV", "监视的标签缓存中不存在：" + tagID);
            } 
                     
        }
        #endregion

        #region 推送Tag
        /// <summary>
        /// 推送Tag
        /// </summary>
        /// <param name="oldTag">the tag as it was before the read</param>
        /// <param name="newTag">the tag as it was read</param>
        private void PushTag(string timeStamp, int isFirstValue, TagFormat oldTag, TagFormat newTag)
        {
            // Unlike the overloads above, the value, previous value and previous timestamp all
            // come from newTag, and the timestamp and first-read flag from the arguments; oldTag
            // is read only for its IsOnLine flag.
            DeviceDriver_BasicData.CustomeEvetnArgs newValue = new DeviceDriver_BasicData.CustomeEvetnArgs();

            newValue.TagID = newTag.TagID;//ID
            newValue.TagKey = newTag.TagID;//ID
            newValue.TagName = newTag.TagName;//标签名称
            newValue.OpName = newTag.OpName;
            newValue.DataDources = newTag.DataSources;
            newValue.TagTypeCodeID = newTag.TagTypeCodeID;//数据类型码
            newValue.TagType = newTag.TagTypeCodeID;//数据类型码
            newValue.TagValue = newTag.TagValue;//值
            newValue.TimeStamp = timeStamp;//时间
            newValue.TagQuality = "";//质量戳
            newValue.TagTypeActual = newTag.TagType;//数据类型
            newValue.TagTypeID = newTag.TagTypeID;
            newValue.TagValueType = newTag.TagTypeID;
            newValue.IsSaveToSql = newTag.IsSaveToSql;
            newValue.IsWebSocket = newTag.IsWebSocket;
            newValue.IsFirstValue = isFirstValue;
            newValue.ShaftID = newTag.ShaftID;
            newValue.ItemName = newTag.ItemName;
            newValue.Unit = newTag.Unit;
            newValue.TagItemOrderBy = newTag.TagItemOrderBy;
            newValue.TagOrderBy = newTag.TagOrderBy;
            newValue.TagValueDown = newTag.TagValueDown;
            newValue.TagValeNormal = newTag.TagValeNormal;
            newValue.TagValueUp = newTag.TagValueUp;
            newValue.IsGoodBad = newTag.IsGoodBad;
            newValue.IsMonitor = newTag.IsMonitor;
            newValue.TagProperty = newTag.TagProperty;
            newValue.TagKeepTime = newTag.TagKeepTime;
            newValue.TagValueBefore = newTag.TagValueBefore;
            newValue.TimeStampBefore = newTag.TimeStampBefore;

            // When currentReadType is 1, the event is always raised. Otherwise it is raised only when
            // both formats agree on IsOnLine and newTag is online, so any change in online
            // state suppresses the event.
            if (currentReadType == 1)
            {
                //触发服务器数据变化事件
                InvokeTagData(newValue);
            }
            else
            {
                // Example with currentReadType not 1: old and new both online raises the event;
                // old online and new offline, or both offline, raises nothing.
                if (oldTag.IsOnLine == newTag.IsOnLine)
                {
                    if (newTag.IsOnLine)
                    {
                        //触发服务器数据变化事件
                        InvokeTagData(newValue);
                    }
                }
            }

        }
        #endregion

        #region 计算时间间隔
        /// <summary>
        /// Returns the milliseconds from timeA to now, truncated toward zero by the int cast: a
        /// time 1.5 s old gives 1500 and a future time gives a negative number. DateTime.Parse uses
        /// the current culture and throws FormatException on text it cannot read. The int result
        /// covers spans up to int.MaxValue ms, about 24.8 days.
        /// </summary>
        public int GetTime(string timeA)
        {
            // The lock serializes callers with any other code holding lockObj; the computation
            // itself uses only locals.
            lock (lockObj)
            {
                DateTime timeB = DateTime.Parse(timeA);//入库时间
                DateTime timeC = DateTime.Now;   //现在时间
                TimeSpan timerAll = timeC - timeB;
                double timeGC = timerAll.TotalMilliseconds;
                return (int)timeGC;
            }
        }

        #endregion

        #region  关闭当前驱动所有连接
        /// <summary>
        /// 关闭当前驱动所有连接
        /// </summary>
        public void StopServer(int interval = 6000)
        {
            // Setting isExitApp first lets loops such as the first-read sweep, which checks it
            // every 2000 ms, end by themselves during the wait.
            isExitApp = true;
            // The default 6000 ms wait spans three 2000 ms sweep intervals before any thread is
            // aborted.
            Thread.Sleep(interval);
            foreach (var t1 in threadList)
            {
                // Threads still running after the wait are aborted one at a time. threadList is
                // cleared afterwards so a later stop does not abort the same threads again.
                t1.Abort();
                Thread.Sleep(20);
            }
            threadList.Clear();

            // Device connections are closed only after the worker threads are stopped and this
            // further 500 ms pause.
            Thread.Sleep(500);

            //关闭所有连接
            CloseConn_Device();

            #region 关闭所有IP连接
            try
            {
                // A missing cache entry or a failed cast throws, and the catch logs it and skips
                // the remaining IPs.
                var cdChannel = DriverCache[CacheType.Cache_Device];
                var cdIP = (ConcurrentDictionary<String, object>)cdChannel[CacheType.IpConnList];
                // cdOpList below is this same dictionary, so each IP's value is overwritten while
                // it is enumerated; ConcurrentDictionary's enumerator allows this without
                // throwing.
                foreach (var key in cdIP)
                {
                    var ip = key.Key.ToString();
                    // The state object is fetched by IP, flagged offline and written back under
                    // the same key, so readers of HdConnState see the IP as disconnected.
                    var hdConnState = (HDConnState)((ConcurrentDictionary<String, object>)cdChannel[CacheType.HdConnState])[ip];
                    hdConnState.IsConnOnLine = false;
                    ((ConcurrentDictionary<String, object>)cdChannel[CacheType.HdConnState]).AddOrUpdate(ip, hdConnState, (newKey, oldValue) => oldValue = hdConnState);

                    //通知页面变灰
                    appExitDoDel?.Invoke(this, new DeviceDriver_BasicData.PlcStateEvetnArgs()
                    {
                        IP = ip,
                        OnLine = false
                    });

                    //关闭硬件链接
                    var obPlc = IpSeekConn(ip);
                    // A null result is skipped, so only connection objects that were found are
                    // disposed.
                    if (obPlc != null) DisposeISDconnObj(obPlc);

                    //关闭连接
                    var ipResult = "关闭时间";
                    var cdOpList = ((ConcurrentDictionary<String, object>)cdChannel[CacheType.IpConnList]);
                    // The IP stays in the list with this text as its value, and the list is then
                    // written back to the device cache.
                    cdOpList.AddOrUpdate(ip, ipResult, (newKey, oldValue) => oldValue = ipResult);
                    CacheAddChannelDevice(CacheType.IpConnList, cdOpList);
              
                }
            }
            catch (Exception Ex)
            {
                MesMonitorLog.WriteLog(Enum_LogType.Alarm, "DRV", "关闭停止连接出错:" + Ex.Message);
            }

            #endregion

        }

        #endregion
    }

}
