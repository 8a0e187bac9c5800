
/*
 * Declares a void delegate that takes a single string argument named wc.
 */
namespace IxraDex
{
    public delegate void ShowMonitorHandler(string wc);
}
