/// <summary>
/// Numbered log categories, one to ten, that tag each message sent through the driver's log event.
/// </summary>
public enum Enum_LogType
{
    Monitor = 1,
    Read=2,
    Write=3,
    Tips=4,
    Alarm=5,
    Login=6,
    Load=7,
    Connect=8,
    Exception=9,
    Error=10
}
