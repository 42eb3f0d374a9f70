/*
 * Connects to the serial port named by the only argument at 115200 baud and prints the reader's
 * firmware, model and serial number. It then runs one inventory whose tags arrive through the
 * static rfid events, and the tag handler keeps the first EPC seen. After the done event, or after
 * five seconds, that EPC drives a select followed by a TID read. The read's result prints through
 * the access-result handler.
 */
using System;
using System.Text;
using System.Threading;
using rfid_cs;
using unitechRFID.Params;

namespace example
{
    /// <summary>
    /// Connects to the reader on the port given, prints its identity and the tags in its field,
    /// then selects the first tag read and reads its TID bank.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: example <port>");
                // Exit codes: 2 for bad usage, 1 when the connect fails, 0 otherwise.
                return 2;
            }

            var connection = new rfid_Connection();
            SERIAL_IO_STATUS status = connection.Connect(out IntPtr handle, args[0], 115200);
            if (status != SERIAL_IO_STATUS.Success)
            {
                Console.WriteLine(status);
                return 1;
            }

            var version = new rfid_FirmwareVersion();
            var model = new rfid_ModelName();
            var serial = new rfid_SerialNumber();
            version.Fetch(handle);
            model.Fetch(handle);
            serial.Fetch(handle);
            Console.WriteLine($"Firmware {version.Version}, model {model.ModelName}, serial number {serial.SerialNumber}");

            string firstEpc = null;
            var inventoryDone = new ManualResetEventSlim();
            // EPC bytes are ASCII hex text, so decoding gives the EPC string directly. These
            // handlers are attached before the inventory is started.
            rfid.TagReadEvent += (s, e) =>
            {
                string epc = Encoding.ASCII.GetString(e.EPC);
                firstEpc ??= epc;
                Console.WriteLine($"Tag {epc} antenna {e.Antenna} RSSI {e.RSSI}");
            };
            rfid.InventoryDoneEvent += (s, e) => inventoryDone.Set();
            rfid.AccessResultEvent += (s, e) =>
                Console.WriteLine($"Read {e.Bank} of {firstEpc}: {e.Result} {(e.Data == null ? "" : Encoding.ASCII.GetString(e.Data))}");

            new rfid_TagInventory().Execute(handle);
            // The wait's result is ignored. On timeout the program goes on with whatever tags
            // arrived, possibly none.
            inventoryDone.Wait(TimeSpan.FromSeconds(5));

            if (firstEpc != null)
            {
                // Each hex character is 4 bits, so a 24-character EPC gives a 96-bit mask,
                // compared from bit 32 of the EPC bank.
                var select = new NativeStructs.SelectParms { mode = TagSelectMode.ClearAdd, memoryBank = BankType.EPC, startAddress = 32, bitLength = (byte)(firstEpc.Length * 4) };
                new rfid_TagSelect().Execute(handle, select, firstEpc);
                // Four 16-bit TID words come back as 16 hex characters through AccessResultEvent.
                new rfid_TagRead().Execute(handle, new NativeStructs.ReadParms { memoryBank = BankType.TID, startAddress = 0, wordLength = 4 });
            }

            connection.Disconnect(handle);
            return 0;
        }
    }
}
