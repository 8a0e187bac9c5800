namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Device-type names, as the driver's dispatches compare them with the upper-cased type of a
    /// device.
    /// </summary>
    public static class DriverText
    {
        // Siemens S7 (SiemensS7Net); the names are those of SiemensPLCS.
        public const string SIEMENS_TCP = "SIEMENS_TCP";
        public const string SIEMENS_TCP_200 = "SIEMENS_TCP_200";
        public const string SIEMENS_TCP_300 = "SIEMENS_TCP_300";
        public const string SIEMENS_TCP_400 = "SIEMENS_TCP_400";
        public const string SIEMENS_TCP_1200 = "SIEMENS_TCP_1200";
        public const string SIEMENS_TCP_1500 = "SIEMENS_TCP_1500";
        // Omron FINS through HslCommunication: the general family and the CJ2M family.
        public const string FINSNET = "FINSNET";
        public const string FINSNET_CJ2M = "FINSNET_CJ2M";
        // Omron FINS through ConLink: TCP and UDP.
        public const string NFINS_FINSNET = "NFINS_FINSNET";
        public const string NFINS_FINSUDP = "NFINS_FINSUDP";
        public const string HOSTLINK = "HOSTLINK";
        public const string MC = "MC";
        public const string ModbusTcp = "MODBUSTCP";
        // The web API device.
        public const string S7_MODBUSTCP = "S7_MODBUSTCP";
        public const string OPCUA = "OPCUA";
        public const string OPCUA_TCP = "OPCUA_TCP";
        public const string OPCUA_HTTPS = "OPCUA_HTTPS";
        // Inovance; the names are those of InovanceSeries.
        public const string INOVANCE_TCP = "INOVANCE_TCP";
        public const string INOVANCE_TCP_AM = "INOVANCE_TCP_AM";
        public const string INOVANCE_TCP_H = "INOVANCE_TCP_H";
        public const string KUKA_AVAR = "KUKA_AVAR";
        public const string DefaultTagValue = "";
    }
}
