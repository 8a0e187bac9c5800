/*
 * Opens an OpcUaClient session from a connection string that may carry a user name and password,
 * and returns null instead of throwing when parsing or connecting fails.
 */
using Opc.Ua;
using OpcBasic;
using OpcUaHelper;
using System.Threading.Tasks;

namespace IxraDex.DeviceDriver
{
    public partial class DeviceNetDriver : DriverInterface
    {
        private async Task<OpcUaClient> ConnectServerAsync(string strConn)
        {
            OpcUaClient opcUaClient = null;
            try
            {
                opcUaClient = new OpcUaClient();
                strConn = strConn.Trim();
                string address = "";

                if (strConn.Contains(";User="))
                {
                    address = strConn.Split('?')[0];
                    var UserName = strConn.Split('?')[1].Split('&')[0].Split('=')[1];
                    var Password = strConn.Split('?')[1].Split('&')[1].Split('=')[1];
                    opcUaClient.UserIdentity = new UserIdentity(UserName, Password);
                    UserName = null;
                    Password = null;
                }
                else
                {
                    address = strConn;
                }

                await opcUaClient.ConnectServer(address);
                address = null;

            }
            catch (System.Exception ex)
            {
                // A string with ";User=" but no '?' or '&' also fails and lands here, so it yields
                // null and a Connect log entry.
                opcUaClient = null;
                MesMonitorLog.WriteLog(Enum_LogType.Connect, $"连接自画控件", "连接自画控件出现异常:" + ex.Message);

            }
            return opcUaClient;
        }



    }



}
