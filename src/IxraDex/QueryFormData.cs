using IxraDex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace IxraDex
{
    /// <summary>
    /// Fetches data for the query window. With several subscribers, only the last handler's return
    /// value reaches the caller, so callers should expect one provider.
    /// </summary>
    public delegate object QueryFormData(object obj);
}
