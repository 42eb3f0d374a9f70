/*
 * Byte flag for select truncation: 0 is EntireEPC, 1 is PartialEPC.
 */
namespace rfid_cs
{
    public enum TagSelectTruncate : byte
    {
        EntireEPC = 0,
        PartialEPC = 1
    }
}
