/*
 * Fifteen RF mode codes, each equal to the number in its name; values up to 345 exceed a byte,
 * hence the ushort base.
 */
namespace rfid_cs
{
    public enum RfMode : ushort
    {
        RF_103 = 103,
        RF_302 = 302,
        RF_120 = 120,
        RF_323 = 323,
        RF_202 = 202,
        RF_345 = 345,
        RF_344 = 344,
        RF_223 = 223,
        RF_222 = 222,
        RF_241 = 241,
        RF_244 = 244,
        RF_285 = 285,
        RF_203 = 203,
        RF_226 = 226,
        RF_225 = 225
    };
}
