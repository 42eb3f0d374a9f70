/*
 * Int status codes: 0 means success, -1 failure, and Dll is bit 28 set.
 */
namespace rfid_cs
{
    public enum SERIAL_IO_STATUS
    {
        Success = 0,
        Failed = -1,
        Dll = (1 << 28)
    }
}
