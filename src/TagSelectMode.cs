/*
 * Byte select-mode codes: Clear is 0, Add is 1, ClearAdd is 2.
 */
namespace rfid_cs
{
    public enum TagSelectMode : byte
    {
        Clear = 0,
        Add = 1,
        ClearAdd = 2
    }
}
