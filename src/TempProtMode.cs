/*
 * Byte switch for TempProtMode, where 0 is Off and 1 is On.
 */
namespace rfid_cs
{
    public enum TempProtMode : byte
    {
        Off = 0,
        On = 1
    }
}
