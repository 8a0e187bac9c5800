using CMES;
using ControlLink;
using ControlLink19;
using DeviceDriver;
using DeviceDriver.DeviceCommunication;
using DeviceDriver.DeviceCommunication.MonitorTool;
using DeviceDriver.Model;
using FormChart;
using FormChart.DeviceCommunication;
using Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows.Forms;

namespace IxraDex
{
    /// <summary>
    /// Parameterless action run on the main window. Invoking a null delegate throws, so check for
    /// subscribers first; with several subscribers, each runs in turn.
    /// </summary>
    public delegate void MainAct();
}
