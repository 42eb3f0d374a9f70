/*
 * Eight tag-select action codes, numbered 0 through 7 and stored as a byte.
 */
namespace rfid_cs
{
    public enum TagSelectAction : byte
    {
        AB = 0,
        AN = 1,
        NB = 2,
        MN = 3,
        BA = 4,
        BN = 5,
        NA = 6,
        NM = 7
    };
}
