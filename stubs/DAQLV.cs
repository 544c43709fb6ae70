// Stand-in for the DAQLV driver library and its capture devices, which cannot be had here. It
// simulates a device that measures a sine on channel A and another on channel B, and reports
// through messages posted to the window whose handle came as dwCallBack, as the driver does.
using System;
using System.Windows.Forms;

namespace TestDAQ_CSharp
{
    public static unsafe class DAQLV
    {
        const int MessageStarted = 1024;        // WM_USER
        const int MessageBufferFilled = 1025;   // WParam is the buffer index
        const int MessageStopped = 1026;

        public static int DAQType = -1;
        public static bool CardPresent = true;  // a test may unplug the simulated card
        static UInt16 SamplingChannels;
        static UInt16 SamplingBitResolution;
        static Int32 RecordLength;
        static double* pHighLimit;
        static double* pLowLimit;
        static byte* ppRecordData;
        static Int32* pRecordDataCount;
        static Int32 RecordBufferCount;
        static UInt32 dwCallBack;
        static double* pCalibratedData;
        static Int32 CalibrationMode;
        static bool Running;
        static long SampleCount;    // the signal goes on sample by sample from buffer to buffer

        public static void SetDAQType(int Type)
        {
            DAQType = Type;
        }

        public static void SetSamplingParameters(Int32 SamplingFrequency, UInt16 Channels, UInt16 BitResolution,
            Int32 Length, Int32 DeviceNo, Int16* pChannelNo, double* pHigh, double* pLow,
            Int16* pTerminalConfiguration, Int16* pCouplingType, double* pReservedDouble, UInt32* pReservedDWORD)
        {
            SamplingChannels = Channels;
            SamplingBitResolution = BitResolution;
            RecordLength = Length;
            pHighLimit = pHigh;
            pLowLimit = pLow;
        }

        // The simulated device runs free: trigger settings are accepted and not used.
        public static void SetTriggerParameters(Int32 TriggerMode, Int32 TriggerSource, Int32 TriggerEdge,
            double TriggerLevelPercent, double TriggerDelayPercent, Int32 ExtChannelNo, Int32 RecordMode,
            Int32 HardwareTrigger, double* pReservedDouble, UInt32* pReservedDWORD)
        {
        }

        public static void SetDAQData(byte* pRecord, Int32* pCount, Int32 BufferCount,
            double* RecordedTriggerLevelBefore, double* RecordedTriggerLevelAfter, double* RecordedTriggerLevel,
            UInt32* RecordedTimeStampInSeconds, UInt32* RecordedTimeStampInMilliSeconds, Int32* Status,
            double* pReservedDouble, UInt32* pReservedDWORD, UInt32 CallBack, UInt32 fdwOpen,
            double* pCalibrated, Int32 Mode)
        {
            ppRecordData = pRecord;
            pRecordDataCount = pCount;
            RecordBufferCount = BufferCount;
            dwCallBack = CallBack;
            pCalibratedData = pCalibrated;
            CalibrationMode = Mode;
        }

        /// <summary>
        /// Returns 0 when started, -4 (DAQ card not found) when the card is unplugged, or -1 (Fail
        /// to start DAQ) when no data block was set or the non-shareable device is already running.
        /// </summary>
        public static int Start()
        {
            if (!CardPresent)
            {
                return -4;
            }
            if (ppRecordData == null || Running)
            {
                return -1;
            }
            Running = true;
            SampleCount = 0;
            Post(MessageStarted, 0);
            FillBuffer(0);
            return 0;
        }

        public static void Stop()
        {
            if (!Running)
            {
                return;
            }
            Running = false;
            // The stopped message frees the data block, so nothing may be written into it again.
            ppRecordData = null;
            Post(MessageStopped, 0);
        }

        public static void Acknowledge(int Buffer)
        {
            if (Running)
            {
                FillBuffer((Buffer + 1) % RecordBufferCount);
            }
        }

        /// <summary>
        /// Writes RecordLength frames as raw little-endian interleaved samples (8-bit unsigned with
        /// 128 as zero, 16- and 24-bit two's complement, full scale at the high limit), and the same
        /// values in EU into pCalibratedData in the layout of CalibrationMode, then reports them.
        /// </summary>
        static void FillBuffer(int Buffer)
        {
            int BytesPerSample = SamplingBitResolution / 8;
            int FrameSize = SamplingChannels * BytesPerSample;
            int FullScale = 1 << (SamplingBitResolution - 1);
            byte* Record = ppRecordData + (long)Buffer * RecordLength * FrameSize;
            double* Calibrated = pCalibratedData + (long)Buffer * RecordLength * SamplingChannels;
            for (int i = 0; i < RecordLength; i++, SampleCount++)
            {
                for (int c = 0; c < SamplingChannels; c++)
                {
                    // Channel A makes 2.3 cycles per record and channel B 3.7, at 80% of the range.
                    double CyclesPerRecord = (c == 0) ? 2.3 : 3.7;
                    double Value = (pHighLimit[c] + pLowLimit[c]) / 2 + 0.8 * (pHighLimit[c] - pLowLimit[c]) / 2
                        * Math.Sin(2 * Math.PI * CyclesPerRecord * SampleCount / RecordLength);
                    int Raw = Math.Max(-FullScale, Math.Min(FullScale - 1, (int)Math.Round(Value / pHighLimit[c] * FullScale)));
                    int Stored = (SamplingBitResolution == 8) ? Raw + 128 : Raw;
                    for (int b = 0; b < BytesPerSample; b++)
                    {
                        Record[i * FrameSize + c * BytesPerSample + b] = (byte)(Stored >> (8 * b));
                    }
                    double Datum = (double)Raw / FullScale * pHighLimit[c];
                    if (CalibrationMode == 1)
                    {
                        Calibrated[i * SamplingChannels + c] = Datum;
                    }
                    else if (CalibrationMode == 2)
                    {
                        Calibrated[c * RecordLength + i] = Datum;
                    }
                }
            }
            pRecordDataCount[Buffer] = RecordLength * FrameSize;
            Post(MessageBufferFilled, Buffer);
        }

        /// <summary>
        /// Posts a message to the window, as a driver does, so Form1 handles it from its message loop.
        /// </summary>
        static void Post(int Msg, int WParam)
        {
            Control Window = Control.FromHandle(new IntPtr((int)dwCallBack));
            Window.BeginInvoke((MethodInvoker)delegate
            {
                Message m = Message.Create(Window.Handle, Msg, new IntPtr(WParam), IntPtr.Zero);
                Window.WindowTarget.OnMessage(ref m);
            });
        }
    }
}
