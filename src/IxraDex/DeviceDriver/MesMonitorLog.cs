using System;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// The program's log: each entry is handed on to DeviceNetDriver.E_WriteLog_Invoke, which
    /// LoadCache wires to the driver's E_WriteLog event. Safe from any thread; never throws.
    /// </summary>
    public static class MesMonitorLog
    {
        public static void WriteLog(Enum_LogType logType, string method, string message)
        {
            try
            {
                DeviceNetDriver.E_WriteLog_Invoke?.Invoke(logType, method, message);
            }
            catch (Exception)
            {
                // A failing log handler must not stop the caller.
            }
        }
    }
}
