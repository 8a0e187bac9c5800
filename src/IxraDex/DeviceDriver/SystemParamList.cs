/*
 * Supplies the fixed device type names and the tag data type names as string lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxraDex.DeviceDriver
{
    public  class SystemParamList
    {
        static List<string> lsList;
        public static List<string> GetDeviceTypeList()
        {
            // The shared field gets a fresh list on every call, so edits a caller makes to an
            // earlier result never reach later ones, though the field keeps pointing at the latest
            // list handed out.
            lsList = new List<string>();
            lsList.Add("OpcUa");
            lsList.Add("WindowsVariable");
            lsList.Add("RealMonitor210C");
            lsList.Add("NovaLed");
            lsList.Add("DonglePrinter");
            lsList.Add("TemplateRuleDriver");
            lsList.Add("SFTP-Reader");
            lsList.Add("SFTP-Writer");
            lsList.Add("FTP-Writer");
            lsList.Add("FTP-Reader");
            lsList.Add("TcpClient");
            lsList.Add("FTPDriver");
            lsList.Add("NationalInstruments-Reader");
            lsList.Add("NationalInstruments-Writer");
            lsList.Add("NationalInstruments-Modbus");
            lsList.Add("NationalInstruments-Modbus-OPCServer");
            lsList.Add("NationalInstruments-Modbus-Reader");
            lsList.Add("NationalInstruments-Modbus-Writer");
            lsList.Add("Indatac_PowerMeter32");
            lsList.Add("Indatac_PowerMeter6");
            lsList.Add("HuaWeiCloud");

            return lsList;
        }

        public static List<string> GetDataTypeList()
        {
            // Returns the member names of EnumTagTypeID, so a member added to that enum appears
            // here with no change to this method.
            return Enum.GetNames(typeof(EnumTagTypeID)).ToList();
        }


    }

}
