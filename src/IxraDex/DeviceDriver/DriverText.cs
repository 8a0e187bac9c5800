namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Device-type names, as the driver's dispatches compare them with the upper-cased type of a
    /// device; each letter is one device family.
    /// </summary>
    public static class DriverText
    {
        // Siemens S7 (SiemensS7Net); the names are those of SiemensPLCS.
        public const string TypeA1 = "SIEMENS_TCP";
        public const string TypeA2 = "SIEMENS_TCP_200";
        public const string TypeA3 = "SIEMENS_TCP_300";
        public const string TypeA4 = "SIEMENS_TCP_400";
        public const string TypeA5 = "SIEMENS_TCP_1200";
        public const string TypeA6 = "SIEMENS_TCP_1500";
        // Omron FINS through HslCommunication: the general family and the CJ2M family.
        public const string TypeB = "FINSNET";
        public const string TypeC = "FINSNET_CJ2M";
        // Omron FINS through ConLink: TCP and UDP.
        public const string TypeD = "NFINS_FINSNET";
        public const string TypeE = "NFINS_FINSUDP";
        public const string TypeF = "HOSTLINK";
        public const string TypeG = "MC";
        public const string ModbusTcp = "MODBUSTCP";
        // The web API device.
        public const string TypeH = "S7_MODBUSTCP";
        public const string TypeI1 = "OPCUA";
        public const string TypeI2 = "OPCUA_TCP";
        public const string TypeI3 = "OPCUA_HTTPS";
        // Inovance; the names are those of InovanceSeries.
        public const string TypeJ1 = "INOVANCE_TCP";
        public const string TypeJ2 = "INOVANCE_TCP_AM";
        public const string TypeJ3 = "INOVANCE_TCP_H";
        public const string TypeK = "KUKA_AVAR";
        public const string DefaultTagValue = "";
    }
}
