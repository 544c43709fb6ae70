/*
 * Drives Form1 through its device, channel and Start/Stop controls against the simulated DAQLV
 * device, then checks its flags, the static parameter blocks, the converted data and the painted
 * traces. DAQLV, SamplingParameters and DAQData are static, so the attribute below runs tests one
 * at a time. Every asynchronous step finishes only when PumpUntil hands the device's posted
 * messages to Form1. Dispose stops any running capture and waits for the stopped report before
 * closing, so the next test can start the device again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestDAQ_CSharp.Tests
{
    /// <summary>
    /// Each test opens Form1 under Xvfb, works it through its own controls and pumps
    /// Application.DoEvents, so the driver's posted messages reach Form1.WndProc.
    /// </summary>
    public unsafe class Form1Tests : IDisposable
    {
        readonly Form1 Form = new Form1();
        /// <summary>
        /// Form.Controls looks only among the form's direct children by name, so renaming a control
        /// or moving it into a container makes these properties return null.
        /// </summary>
        ComboBox DeviceModel => (ComboBox)Form.Controls["DeviceModel"];
        ComboBox Channels => (ComboBox)Form.Controls["Channels"];
        Button StartStop => (Button)Form.Controls["StartStop"];

        public Form1Tests()
        {
            Form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                if (Form.RunFlag)
                {
                    StartStop.PerformClick();
                }
                Assert.True(PumpUntil(() => Form.StopFlag));
                Form.Close();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Returns the condition's final value, so a condition that turns true on the last pump
        /// still passes, and the five-second cap keeps a lost message from hanging the run.
        /// </summary>
        static bool PumpUntil(Func<bool> Condition)
        {
            Stopwatch Clock = Stopwatch.StartNew();
            while (!Condition() && Clock.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
            }
            return Condition();
        }

        void StartCapture(int Device, int ChannelIndex)
        {
            DeviceModel.SelectedIndex = Device;
            Channels.SelectedIndex = ChannelIndex;
            StartStop.PerformClick();
            // The button reads "Stop" only after Form1 has handled the started message that Start
            // posts.
            Assert.True(PumpUntil(() => StartStop.Text == "Stop"));
        }

        [Fact]
        public void StartShowsTheWindowAndTheChosenDeviceGivesItsOwnSettings()
        {
            Assert.Equal("TestDAQ", Form.Text);
            Assert.Equal("Start", StartStop.Text);
            Assert.Equal(6, DeviceModel.Items.Count);
            Assert.Equal(0, DeviceModel.SelectedIndex);
            Assert.Equal(new object[] { "A", "A&B" }, Channels.Items.Cast<object>());
            Assert.Equal(0, Channels.SelectedIndex);
            Assert.Equal(0, DAQLV.DAQType);

            // Index 3 selects DAQType 7, so list positions and device types are different numbers.
            DeviceModel.SelectedIndex = 3;
            Assert.Equal(7, DAQLV.DAQType);
            StartCapture(3, 0);
            Assert.Equal(1000000, SamplingParameters.SamplingFrequency);
            Assert.Equal(8, SamplingParameters.SamplingBitResolution);
            Assert.Equal(10000, SamplingParameters.RecordLength);
            Assert.Equal(1, SamplingParameters.SamplingChannels);
            Assert.Equal(20.0, *SamplingParameters.pHighLimit);
        }

        /// <summary>
        /// For 8 bits the frames A0,B0,A1,B1 are 0,255,128,1: A gives 0−128 = −128, so −128/128·2 =
        /// −2, and 128−128 = 0; B gives 255−128 = 127, so 127/128·4. At 16 and 24 bits the bytes
        /// are little-endian two's complement, so B's 00 80 is −32768, giving −4, and A's FF FF FF
        /// is −1, giving −1/8388608·2.
        /// </summary>
        [Fact]
        public void RawRecordsOf8And16And24BitsBecomeEngineeringUnitsPerChannel()
        {
            // Channel A's high limit is 2 and channel B's is 4; each record holds two frames.
            SamplingParameters.pHighLimit[0] = 2;
            SamplingParameters.pHighLimit[1] = 4;
            ConvertRecord(8, new byte[] { 0, 255, 128, 1 });
            Assert.Equal(new[] { -2.0, 0.0 }, Form.pADC_DataInEU_1.Take(2));
            Assert.Equal(new[] { 127.0 / 128 * 4, -127.0 / 128 * 4 }, Form.pADC_DataInEU_2.Take(2));
            ConvertRecord(16, new byte[] { 0xFF, 0xFF, 0x00, 0x80, 0xFF, 0x7F, 0x01, 0x00 });
            Assert.Equal(new[] { -1.0 / 32768 * 2, 32767.0 / 32768 * 2 }, Form.pADC_DataInEU_1.Take(2));
            Assert.Equal(new[] { -4.0, 1.0 / 32768 * 4 }, Form.pADC_DataInEU_2.Take(2));
            ConvertRecord(24, new byte[] { 0xFF, 0xFF, 0xFF, 0x00, 0x00, 0x80, 0x01, 0x00, 0x00, 0xFF, 0xFF, 0x7F });
            Assert.Equal(new[] { -1.0 / 8388608 * 2, 1.0 / 8388608 * 2 }, Form.pADC_DataInEU_1.Take(2));
            Assert.Equal(new[] { -4.0, 8388607.0 / 8388608 * 4 }, Form.pADC_DataInEU_2.Take(2));
        }

        /// <summary>
        /// Converts a one-buffer, two-frame record directly without starting the device, then frees
        /// the block so the next resolution can be allocated at its own size.
        /// </summary>
        void ConvertRecord(UInt16 BitResolution, byte[] Frames)
        {
            SamplingParameters.SamplingChannels = 2;
            SamplingParameters.SamplingBitResolution = BitResolution;
            SamplingParameters.RecordLength = 2;
            DAQData.RecordBufferCount = 1;
            DAQData.AllocateMemory();
            for (int i = 0; i < Frames.Length; i++)
            {
                DAQData.ppRecordData[i] = Frames[i];
            }
            Form.DAQBufferToCalibratedChannelData();
            DAQData.FreeMemory();
        }

        [Fact]
        public void StartLocksTheDeviceAndChannelChoices()
        {
            StartCapture(0, 0);
            Assert.True(Form.RunFlag);
            Assert.False(Form.StopFlag);
            Assert.False(DeviceModel.Enabled);
            Assert.False(Channels.Enabled);
        }

        [Fact]
        public void BuffersArePaintedAndTheNextOneFollows()
        {
            StartCapture(0, 1);
            // With A&B chosen, each 441-frame buffer fills both EU arrays, and the two channels
            // differ because their sines make different numbers of cycles per record.
            Assert.True(PumpUntil(() => Form.RecordedLength == 441));
            double[] First = Form.pADC_DataInEU_1.Take(441).ToArray();
            double[] Second = Form.pADC_DataInEU_2.Take(441).ToArray();
            Assert.InRange(First.Max(), 0.5, 1.0);
            Assert.InRange(Second.Min(), -1.0, -0.5);
            Assert.NotEqual(First, Second);
            // Only the window's paint releases the acknowledgment that brings the next buffer.
            Assert.True(PumpUntil(() => !Form.pADC_DataInEU_1.Take(441).SequenceEqual(First)));

            // The picture is taken after a later buffer has arrived, and each trace must leave
            // more than 400 pixels of its colour.
            using (Bitmap Picture = new Bitmap(Form.Width, Form.Height))
            {
                Form.DrawToBitmap(Picture, new Rectangle(0, 0, Form.Width, Form.Height));
                Assert.True(CountPixels(Picture, Color.FromArgb(0, 0, 255)) > 400);
                Assert.True(CountPixels(Picture, Color.FromArgb(255, 0, 0)) > 400);
            }
        }

        static int CountPixels(Bitmap Picture, Color Wanted)
        {
            int Count = 0;
            for (int x = 0; x < Picture.Width; x++)
            {
                for (int y = 0; y < Picture.Height; y++)
                {
                    // ToArgb includes alpha, so only opaque pixels of exactly that colour count,
                    // and blended edge pixels do not.
                    if (Picture.GetPixel(x, y).ToArgb() == Wanted.ToArgb())
                    {
                        Count++;
                    }
                }
            }
            return Count;
        }

        [Fact]
        public void StopFreesTheDataAndUnlocksTheChoices()
        {
            StartCapture(0, 0);
            StartStop.PerformClick();
            // After a stop the button reads "Run", not "Start", and only once the stopped message
            // is handled. By then the data block has been freed and both choices are unlocked
            // again.
            Assert.True(PumpUntil(() => StartStop.Text == "Run"));
            Assert.True(Form.StopFlag);
            Assert.True(DAQData.ppRecordData == null);
            Assert.True(DeviceModel.Enabled);
            Assert.True(Channels.Enabled);
            StartCapture(1, 1);
        }

        [Fact]
        public void CloseDuringCaptureStopsFirstThenCloses()
        {
            StartCapture(0, 0);
            // Close is deferred while a capture runs: RunFlag clears at once and the form closes
            // itself only after the stopped message.
            Form.Close();
            Assert.False(Form.IsDisposed);
            Assert.False(Form.RunFlag);
            Assert.True(PumpUntil(() => Form.IsDisposed));
            Assert.True(Form.StopFlag);
        }

        [Fact]
        public void AFailedStartFreesItsDataAndTheRetryStarts()
        {
            // The failure's message box is closed as soon as it shows.
            Timer CloseMessage = new Timer { Interval = 10 };
            // The message box runs its own loop, so this timer still ticks and closes every form
            // other than Form1, which lets PerformClick return.
            CloseMessage.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList().ForEach(f => f.Close());
            CloseMessage.Start();
            // Start returns −4 here, and the retry shows the failure left neither the form nor the
            // device marked as running.
            DAQLV.CardPresent = false;
            StartStop.PerformClick();
            DAQLV.CardPresent = true;
            CloseMessage.Dispose();
            Assert.False(Form.RunFlag);
            Assert.True(DAQData.ppRecordData == null);
            StartCapture(0, 0);
        }

        [Fact]
        public void StartBeforeTheStopIsReportedIsRefusedAndTheNextClickStarts()
        {
            StartCapture(0, 0);
            StartStop.PerformClick();
            // This click comes before the stopped message has been pumped, so Form1 must refuse
            // it.
            StartStop.PerformClick();
            Assert.False(Form.RunFlag);
            Assert.True(PumpUntil(() => StartStop.Text == "Run"));
            StartStop.PerformClick();
            Assert.True(PumpUntil(() => StartStop.Text == "Stop"));
        }
    }
}
