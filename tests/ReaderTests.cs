/*
 * xUnit tests that drive the rfid_cs wrappers over StandInReader connections. They cover connect
 * and disconnect, identity fetches, reset, firmware update and a Commit-then-Fetch round trip for
 * each group of settings. Each test opens its own reader with using, so the connection closes and
 * its field file is deleted even when an assertion fails. StandInReader's Commit and Fetch assert
 * Success themselves, so the asserts here check only the values read back; direct calls on a
 * wrapper are used where a failure code is expected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using rfid_cs;
using Xunit;

namespace rfid_cs.Tests
{
    public class ReaderTests
    {
        /// <summary>
        /// Shorthand for the code every successful wrapper call returns.
        /// </summary>
        const RESPONSE_ERRCODE Success = RESPONSE_ERRCODE.Success;

        [Fact]
        public void ConnectAndDisconnect()
        {
            var connection = new rfid_Connection();
            using (var reader = new StandInReader())
            {
                // StandInReader has already connected this port, so a second Connect on it is
                // expected to fail.
                Assert.Equal(SERIAL_IO_STATUS.Failed, connection.Connect(out IntPtr again, reader.Port, 115200));
                Assert.Equal(SERIAL_IO_STATUS.Success, connection.Disconnect(reader.Handle));
                // Disconnecting the same handle a second time is expected to fail.
                Assert.Equal(SERIAL_IO_STATUS.Failed, connection.Disconnect(reader.Handle));

                // A wrong baud rate fails the connect. The handle it returns is still
                // disconnected, with the result ignored, before reconnecting at 115200.
                Assert.Equal(SERIAL_IO_STATUS.Failed, connection.Connect(out IntPtr slow, reader.Port, 9600));
                connection.Disconnect(slow);
                // Reconnecting into reader.Handle leaves a live handle for StandInReader.Dispose
                // to close.
                Assert.Equal(SERIAL_IO_STATUS.Success, connection.Connect(out reader.Handle, reader.Port, 115200));
            }
            // A path with no file behind it fails to connect.
            Assert.Equal(SERIAL_IO_STATUS.Failed, connection.Connect(out IntPtr missing, "/nonexistent/port", 115200));
        }

        [Fact]
        public void IdentityComesFromTheReader()
        {
            using var reader = new StandInReader();
            Assert.Equal("2.1.7.3", reader.Fetch(new rfid_FirmwareVersion()).Version);
            Assert.Equal("UHF-R1", reader.Fetch(new rfid_ModelName()).ModelName);
            Assert.Equal("SN0042", reader.Fetch(new rfid_SerialNumber()).SerialNumber);
            Assert.Equal(SKUId.FCCETSI, reader.Fetch(new rfid_SkuId()).SkuId);
            Assert.Equal(31, reader.Fetch(new rfid_AmbientTemp()).AmbientTemp);
            Assert.Equal(42, reader.Fetch(new rfid_PATemp()).PATemp);
            // The SDK version takes no handle, so it is fetched directly and checked only for
            // Success and non-empty text.
            var sdk = new rfid_SdkVersion();
            Assert.Equal(Success, sdk.Fetch());
            Assert.NotEmpty(sdk.Version);
        }

        [Fact]
        public void FactoryResetRestoresSettingsAndRebootKeepsThem()
        {
            using var reader = new StandInReader();
            reader.Commit(new rfid_Region(Region.Japan));
            // A reboot keeps the committed Japan region, while a factory reset returns it to FCC.
            Assert.Equal(Success, new rfid_ResetDevice().Execute(reader.Handle, ResetType.RebootOnly));
            Assert.Equal(Region.Japan, reader.Fetch(new rfid_Region()).Region);
            Assert.Equal(Success, new rfid_ResetDevice().Execute(reader.Handle, ResetType.FactoryReset));
            Assert.Equal(Region.FCC, reader.Fetch(new rfid_Region()).Region);
        }

        [Fact]
        public void QueryGroupAndAlgorithmRoundTrip()
        {
            using var reader = new StandInReader();
            // Both structs are compared whole after Fetch, so every field set here must come back
            // unchanged, not just the mode.
            var group = new NativeStructs.QueryGroupParms { selected = QueryGroupSelected.Asserted, session = QueryGroupSession.S2, target = QueryGroupTarget.B };
            var algorithm = new NativeStructs.AlgorithmParms { algorithm = AlgorithmSingulation.FixedQ, initQ = 6, minQ = 2, maxQ = 9, dualTarget = AlgorithmDualTarget.On };
            reader.Commit(new rfid_QueryGroup(group));
            reader.Commit(new rfid_Algorithm(algorithm));
            Assert.Equal(group, reader.Fetch(new rfid_QueryGroup()).Group);
            Assert.Equal(algorithm, reader.Fetch(new rfid_Algorithm()).Parms);
        }

        [Fact]
        public void AntennaSettingsRoundTrip()
        {
            using var reader = new StandInReader();
            reader.Commit(new rfid_AntennaState(new NativeStructs.AntennaStateParms { antennaId = 2, state = AntennaState.On }));
            reader.Commit(new rfid_AntennaSetting(new NativeStructs.AntennaSettingParms { antennaId = 2, dwellTime = 500, powerLevel = 270 }));
            reader.Commit(new rfid_AntennaSwitchMode(AntennaSwitchMode.On));
            reader.Commit(new rfid_BiStaticAntenna(BiStaticAntennaSetting.On));

            // Only antenna 2 was turned on, and antenna 1 still reads Off, so state is kept per
            // antenna ID.
            Assert.Equal(AntennaState.On, reader.Fetch(new rfid_AntennaState(new NativeStructs.AntennaStateParms { antennaId = 2 })).Parms.state);
            Assert.Equal(AntennaState.Off, reader.Fetch(new rfid_AntennaState(new NativeStructs.AntennaStateParms { antennaId = 1 })).Parms.state);
            var setting = reader.Fetch(new rfid_AntennaSetting(new NativeStructs.AntennaSettingParms { antennaId = 2 })).Parms;
            Assert.Equal((500, 270), (setting.dwellTime, setting.powerLevel));
            Assert.Equal(AntennaSwitchMode.On, reader.Fetch(new rfid_AntennaSwitchMode()).AsMode);
            Assert.Equal(BiStaticAntennaSetting.On, reader.Fetch(new rfid_BiStaticAntenna()).BiEnable);
        }

        [Fact]
        public void RfSettingsRoundTrip()
        {
            using var reader = new StandInReader();
            // Both the committed array and the one handed to Fetch hold 50 entries. Number says 2
            // are in use, but the whole-array compare also needs the 48 trailing zeros to come
            // back.
            var frequencies = new uint[50];
            frequencies[0] = 902750;
            frequencies[1] = 927250;
            reader.Commit(new rfid_Region(Region.ETSI));
            reader.Commit(new rfid_RFMode(RfMode.RF_302));
            reader.Commit(new rfid_FixedFreq(new NativeStructs.FixedFreqParms { number = 2, frequency = frequencies }));
            reader.Commit(new rfid_FreqSwitchMode(FreqSwitchMode.On));
            // On and off times are read back as the pair (400, 100), in that order.
            reader.Commit(new rfid_TxOnOffTime(400, 100));

            Assert.Equal(Region.ETSI, reader.Fetch(new rfid_Region()).Region);
            Assert.Equal(RfMode.RF_302, reader.Fetch(new rfid_RFMode()).RFmode);
            var fixedFreq = reader.Fetch(new rfid_FixedFreq(new NativeStructs.FixedFreqParms { frequency = new uint[50] })).Parms;
            Assert.Equal(2, fixedFreq.number);
            Assert.Equal(frequencies, fixedFreq.frequency);
            Assert.Equal(FreqSwitchMode.On, reader.Fetch(new rfid_FreqSwitchMode()).FsMode);
            var txTime = reader.Fetch(new rfid_TxOnOffTime());
            Assert.Equal((400, 100), (txTime.OnTime, txTime.OffTime));
        }

        [Fact]
        public void LbtSettingsRoundTrip()
        {
            using var reader = new StandInReader();
            reader.Commit(new rfid_LbtSetting(LbtSetting.On));
            // The threshold is only checked to come back unchanged.
            reader.Commit(new rfid_LbtCfgSetting(0xFFA0));
            Assert.Equal(LbtSetting.On, reader.Fetch(new rfid_LbtSetting()).LbtEnable);
            Assert.Equal(0xFFA0, reader.Fetch(new rfid_LbtCfgSetting()).Threshold);
        }

        [Fact]
        public void GpioRoundTrip()
        {
            using var reader = new StandInReader();
            // Pin 3 is made an output and driven High. Pin 2 is never touched and is expected to
            // read Low.
            reader.Commit(new rfid_GpioPinsConfig(3, GpioPinDirection.Output));
            reader.Commit(new rfid_GpioPinsState(3, GpioPinState.High));
            Assert.Equal(GpioPinDirection.Output, reader.Fetch(new rfid_GpioPinsConfig(3)).Direction);
            Assert.Equal(GpioPinState.High, reader.Fetch(new rfid_GpioPinsState(3)).State);
            Assert.Equal(GpioPinState.Low, reader.Fetch(new rfid_GpioPinsState(2)).State);
        }

        [Fact]
        public void CustomSettingsRoundTrip()
        {
            using var reader = new StandInReader();
            reader.Commit(new rfid_TagFocus(TagFocusSetting.On));
            reader.Commit(new rfid_FastId(FastIdSetting.On));
            reader.Commit(new rfid_OperationMode(OperationMode.Continuous));
            reader.Commit(new rfid_PowerSaveMode(PowerSaveMode.PowerSavingMode));
            reader.Commit(new rfid_CfgStorageMode(CfgStorageMode.SaveToRamOnlyMode));

            Assert.Equal(TagFocusSetting.On, reader.Fetch(new rfid_TagFocus()).TfEnable);
            Assert.Equal(FastIdSetting.On, reader.Fetch(new rfid_FastId()).FiEnable);
            Assert.Equal(OperationMode.Continuous, reader.Fetch(new rfid_OperationMode()).OpMode);
            Assert.Equal(PowerSaveMode.PowerSavingMode, reader.Fetch(new rfid_PowerSaveMode()).PsMode);
            Assert.Equal(CfgStorageMode.SaveToRamOnlyMode, reader.Fetch(new rfid_CfgStorageMode()).StMode);
        }

        [Fact]
        public void TemperatureProtectionRoundTrip()
        {
            using var reader = new StandInReader();
            // Each threshold is read back from its own wrapper, and the protection mode from a
            // third.
            reader.Commit(new rfid_AmbientTempProtection(55));
            reader.Commit(new rfid_PATempProtection(65));
            reader.Commit(new rfid_TempProtMode(TempProtMode.Off));
            Assert.Equal(55, reader.Fetch(new rfid_AmbientTempProtection()).Threshold);
            Assert.Equal(65, reader.Fetch(new rfid_PATempProtection()).Threshold);
            Assert.Equal(TempProtMode.Off, reader.Fetch(new rfid_TempProtMode()).TempMode);
        }

        [Fact]
        public void AnAntennaTheReaderLacksIsInvalid()
        {
            using var reader = new StandInReader();
            // Antenna 4 is rejected with Invalidparam on both Commit and Fetch. The wrapper is
            // called directly because StandInReader's helpers would assert Success.
            var state = new rfid_AntennaState(new NativeStructs.AntennaStateParms { antennaId = 4, state = AntennaState.On });
            Assert.Equal(RESPONSE_ERRCODE.Invalidparam, state.Commit(reader.Handle));
            Assert.Equal(RESPONSE_ERRCODE.Invalidparam, state.Fetch(reader.Handle));
        }

        [Fact]
        public void BaudRateChangeNeedsAReconnect()
        {
            using var reader = new StandInReader();
            var connection = new rfid_Connection();
            // After the reader switches to 57600, the still-open 115200 connection no longer reads
            // correctly, and the fetch is expected to return Incorrcrc.
            reader.Commit(new rfid_UartBaudRate(57600));
            Assert.Equal(RESPONSE_ERRCODE.Incorrcrc, new rfid_UartBaudRate().Fetch(reader.Handle));
            connection.Disconnect(reader.Handle);
            // Connect writes the new handle into reader.Handle, so Dispose closes the 57600
            // connection.
            Assert.Equal(SERIAL_IO_STATUS.Success, connection.Connect(out reader.Handle, reader.Port, 57600));
            Assert.Equal(57600u, reader.Fetch(new rfid_UartBaudRate()).BaudRate);
        }

        [Fact]
        public void CarrierAndRandomDataTests()
        {
            using var reader = new StandInReader();
            // The same CW parameters feed both CWOn and the random-data transmit, and each call is
            // only checked for Success.
            var cw = new NativeStructs.CWParms { antennaId = 0, powerLevel = 250, frequency = 915250 };
            Assert.Equal(Success, new rfid_CWOn().Execute(reader.Handle, cw));
            Assert.Equal(Success, new rfid_CWOff().Execute(reader.Handle));
            Assert.Equal(Success, new rfid_TxRandomData().Execute(reader.Handle, new NativeStructs.TxRandDataParms { cw = cw, duration = 1000 }));
        }

        [Fact]
        public void FirmwareUpdateReportsProgressAndCanBeCancelled()
        {
            using var reader = new StandInReader();
            // The image file takes its unique name from the port file's path.
            string firmware = reader.Port + ".bin";
            // With this 2500-byte image the handler is expected to see 33.33, 66.66, 99.99 and a
            // final 100.
            File.WriteAllBytes(firmware, new byte[2500]);
            var update = new rfid_FirmwareUpdate();
            var progress = new List<double>();
            bool cancel = false;
            // The handler records each rate and copies cancel into CancelUpdate, so setting cancel
            // stops the update at the next progress report.
            EventHandler<double> handler = (s, rate) => { progress.Add(rate); update.CancelUpdate = cancel; };
            rfid.ProgressRateEvent += handler;
            try
            {
                Assert.Equal(Success, update.Execute(reader.Handle, firmware));
                Assert.Equal(new[] { 33.33, 66.66, 99.99, 100 }, progress);
                // A missing image file is expected to return Invalidparam.
                Assert.Equal(RESPONSE_ERRCODE.Invalidparam, update.Execute(reader.Handle, firmware + ".missing"));

                progress.Clear();
                cancel = true;
                // With cancel set, the first report at 33.33 sets CancelUpdate, and the update
                // ends with Dll after that one report.
                Assert.Equal(RESPONSE_ERRCODE.Dll, update.Execute(reader.Handle, firmware));
                Assert.Equal(new[] { 33.33 }, progress);
            }
            finally
            {
                // ProgressRateEvent is static, so the handler is removed even when an assertion
                // fails, keeping it from firing in later tests.
                rfid.ProgressRateEvent -= handler;
                File.Delete(firmware);
            }
        }
    }
}
