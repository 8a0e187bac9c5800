using CMES;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using System.Windows.Forms;
using DeviceDriver.Model;
using BasicData;
using CMES.SystemForms;
using DataLinkIxraDex;
using DeviceDriver.DeviceCommunication.MonitorTool.MonitorIp;
using DeviceDriver.DeviceCommunication.MonitorTool;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxraDex
{
    /// <summary>
    /// Raised when a controller value changes; the argument type is nested in OpcData, so handlers
    /// depend on that class.
    /// </summary>
    public delegate void PlcChangeEvent(OpcData.CustomeEvetnArgs obj1);
}
