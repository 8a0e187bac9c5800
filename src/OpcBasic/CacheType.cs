namespace OpcBasic
{
    /// <summary>
    /// Keys shared by whatever stores and fetches cached data, so each value must stay unique and
    /// unchanged; a renamed or duplicated string sends lookups to the wrong slot or to none. They
    /// are static readonly rather than const, so other assemblies read the value at runtime.
    /// </summary>
    public static class CacheType
    {
        /// <summary>
        /// Tag list cache
        /// </summary>
        public static readonly string Cache_Tag = "Cache_TagList";

        /// <summary>
        /// Quality Length Cache
        /// </summary>
        public static readonly string Cache_OpQualityDataList = "Cache_OpQualityDataList";
        /// <summary>
        /// Kept distinct from Cache_OpQualityDataList so the two lists never share one cache slot.
        /// </summary>
        public static readonly string Cache_OpQualityDataList_Qd = "Cache_OpQualityDataList_Qd";

        /// <summary>
        /// find device
        /// </summary>
        public static readonly string Cache_IpSeekList = "Cache_IpSeekList";

        //Trigger monitor type cache
        public static readonly string Cache_IpGroupMonitorList="Cache_IpGroupMonitorList";

        //PlcCodeID cache
        public static readonly string Cache_OpTagTypeCodeIDList = "Cache_OpTagTypeCodeIDList";

        //OnLineDevice cache
        public static readonly string Cache_Device = "Cache_Device";
        
        //Device types on the device
        public static readonly string DeviceAndType = "DeviceAndType";
        //Device param on the device
        public static readonly string DeviceAndParam = "DeviceAndParam";
        //Devect  and Driver
        public static readonly string OpIpList = "OpIpList";
        //Driver And  Devect  
        public static readonly string IpOpList = "IpOpList";

        //Device and Driver connection status
        public static readonly string IpConnList = "IpConnList";
        
        //Driver and Hardware connection(comm) Does status
        public static readonly string HdConnState = "HdConnState";

        //addr list
        public static readonly string TagAdrList = "TagAdrList";

        public static readonly string TagAdrListLength = "TagAdrListLength";

        //TagNameFormat
        public static readonly string TagAdrListTagFormat = "TagAdrListTagFormat";

        public static readonly string TagStartAdr= "TagStartAdr";

        //Character max length
        public static readonly string TagAdrListMaxLength= "TagAdrListMaxLength";

        //group interval
        public static readonly string GroupMonitorInterval= "GroupMonitorInterval";

        //Does the group start the trigger
        public static readonly string GroupIsMonitor= "GroupIsMonitor";

        //Column of the operation name
        public static readonly string OpName = "OpName";

        //Group names of the Siemens group reads, by operation and by device
        public static readonly string TypeName_Op = "TypeName_Op";
        public static readonly string TypeName_IpSeek = "TypeName_IpSeek";
    }
}
