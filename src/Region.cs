/*
 * Names four regions as byte codes 0 to 3, from FCC through Taiwan.
 */
namespace rfid_cs
{
    public enum Region : byte
    {
        FCC = 0,
        ETSI = 1,
        Japan = 2,
        Taiwan = 3
    };
}
