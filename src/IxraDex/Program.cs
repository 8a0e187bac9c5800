/*
 * Entry point: loads the project workbook through PlcLinkForm.LoadOPCData and, if loading fails,
 * shows the error and exits. Otherwise it starts the server, runs the OpcForm window until it
 * closes, then stops the server.
 */
using System;
using System.Windows.Forms;

namespace IxraDex
{
    static class Program
    {
        /// <summary>
        /// Starts the monitor: IxraDex.exe [project workbook] [1 for simulation].
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string workbook = args.Length > 0 ? args[0] : "ProjectSample.xlsx";
            // Only a second argument of exactly "1" selects simulation. For example, "IxraDex.exe
            // plant.xlsx 1" gives 1 and "plant.xlsx yes" gives 0.
            int isDemo = args.Length > 1 && args[1] == "1" ? 1 : 0;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (!new PlcLinkForm().LoadOPCData(workbook, isDemo, 0, true, true, out string err))
            {
                MessageBox.Show(err);
                return;
            }
            PlcLinkForm.StartServer();
            Application.Run(new OpcForm(isDemo));
            PlcLinkForm.StopServer();
        }
    }
}
