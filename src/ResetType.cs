/*
 * Byte codes that choose between a plain reboot (0) and a factory reset (1).
 */
namespace rfid_cs
{
    public enum ResetType : byte
    {
        RebootOnly = 0,
        FactoryReset = 1
    }
}
