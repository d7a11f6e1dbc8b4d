/*
 * Lists the three kinds of device problem an error can name.
 */
namespace UI.ErrorManagement
{
    public enum ErrorType
    {
        NoGyroscopeFound,
        BadPerformance,
        SmallDevice
    }
}
