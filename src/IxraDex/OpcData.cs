namespace IxraDex
{
    /// <summary>
    /// Raised when a controller value changes; the argument is the driver's change event
    /// argument.
    /// </summary>
    public delegate void PlcChangeEvent(DeviceDriver_BasicData.CustomeEvetnArgs obj1);
}
