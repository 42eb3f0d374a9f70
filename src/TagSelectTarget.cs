/*
 * Five byte select targets: S0 to S3 take 0 to 3, SL takes 4.
 */
namespace rfid_cs
{
    public enum TagSelectTarget : byte
    {
        S0 = 0,
        S1 = 1,
        S2 = 2,
        S3 = 3,
        SL = 4
    }
}
