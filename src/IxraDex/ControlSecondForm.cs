using System.IO.Ports;
using System.Windows.Forms;
using Opc.Ua.Client;
using Newtonsoft.Json;
using Opc.Ua;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;

namespace IxraDex
{
    /// <summary>
    /// Parameterless callback for the second control window; a handler gets no data, so any state
    /// it needs must come from elsewhere.
    /// </summary>
    public delegate void ControlSecondForm();
}
