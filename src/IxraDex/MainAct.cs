using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Opc.Ua;
using Opc.Ua.Client;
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
