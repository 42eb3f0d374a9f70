using System;
using System.IO;
using rfid_cs;
using Xunit;

namespace rfid_cs.Tests
{
    /// <summary>
    /// A connection to the reader stand-in (stubs/rfid) on a field file of the test's own, closed
    /// again on Dispose. Each field file has a new path, so each test gets a reader of its own.
    /// </summary>
    sealed class StandInReader : IDisposable
    {
        public const string Field =
            "# reader stand-in field for the tests\n" +
            "reader UHF-R1 SN0042 2.1.7.3 3\n" +
            "temp 31 42\n" +
            "tag E20000112233445566778899 E2801105200074D1 11112222 00000000 00000000 -52\n" +
            "tag 300833B2DDD9014000000001 E2801105200074D2 - 1234ABCD 00000000 -61\n" +
            "tag 300833B2DDD9014000000002 E2801105200074D3 AAAABBBBCCCC 00000000 87654321 -70\n";

        public readonly string Port = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        public IntPtr Handle;

        public StandInReader(string field = Field)
        {
            File.WriteAllText(Port, field);
            Assert.Equal(SERIAL_IO_STATUS.Success, new rfid_Connection().Connect(out Handle, Port, 115200));
        }

        public void Dispose()
        {
            new rfid_Connection().Disconnect(Handle);
            File.Delete(Port);
        }

        /// <summary>Commits a settings wrapper, asserting Success.</summary>
        public void Commit(object setting)
        {
            Assert.Equal(RESPONSE_ERRCODE.Success, ((dynamic)setting).Commit(Handle));
        }

        /// <summary>Fetches into a settings wrapper, asserting Success, and returns it.</summary>
        public T Fetch<T>(T setting)
        {
            Assert.Equal(RESPONSE_ERRCODE.Success, ((dynamic)setting).Fetch(Handle));
            return setting;
        }
    }
}
