/*
 * Byte SKU codes from 0 to 6, with no member for value 5.
 */
namespace rfid_cs
{
    public enum SKUId : byte
    {
        Unknown = 0,
        FCC = 1,
        ETSI = 2,
        FCCETSI = 3,
        JPN = 4,
        JPNETSI = 6,

    }
}
