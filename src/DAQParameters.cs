using System;
using System.Runtime.InteropServices;

namespace TestDAQ_CSharp
{
    /// <summary>
    /// The arrays of the parameter blocks below live in zero-filled unmanaged memory, because the
    /// driver keeps their pointers and Form1 ORs and ANDs bits into reserved DWORDs that it never
    /// sets.
    /// </summary>
    internal static unsafe class ZeroedMemory
    {
        public static T* Allocate<T>(long Count) where T : unmanaged
        {
            long Bytes = Count * sizeof(T);
            byte* p = (byte*)Marshal.AllocHGlobal(new IntPtr(Bytes));
            for (long i = 0; i < Bytes; i++)
            {
                p[i] = 0;
            }
            return (T*)p;
        }

        /// <summary>
        /// Frees the block and clears the pointer, so a second call does no harm.
        /// </summary>
        public static void Free<T>(ref T* p) where T : unmanaged
        {
            if (p != null)
            {
                Marshal.FreeHGlobal((IntPtr)p);
                p = null;
            }
        }
    }

    public static unsafe class SamplingParameters
    {
        const int ChannelListLength = 32;   // Form1 writes elements 0 to 2 and 16 to 18
        const int MaxChannels = 2;          // element 0 for A and element 1 for B
        const int ReservedCount = 4;

        public static Int32 SamplingFrequency;      // Unit: Hz
        public static UInt16 SamplingChannels;      // 1 or 2
        public static UInt16 SamplingBitResolution; // 8, 16 or 24
        public static Int32 RecordLength;           // Unit: sample
        public static Int32 DeviceNo;
        public static Int16* pChannelNo;
        public static double* pHighLimit;
        public static double* pLowLimit;
        public static Int16* pTerminalConfiguration;
        public static Int16* pCouplingType;
        public static double* pReservedDouble;
        public static UInt32* pReservedDWORD;

        public static void AllocateMemory()
        {
            pChannelNo = ZeroedMemory.Allocate<Int16>(ChannelListLength);
            pHighLimit = ZeroedMemory.Allocate<double>(MaxChannels);
            pLowLimit = ZeroedMemory.Allocate<double>(MaxChannels);
            pTerminalConfiguration = ZeroedMemory.Allocate<Int16>(MaxChannels);
            pCouplingType = ZeroedMemory.Allocate<Int16>(MaxChannels);
            pReservedDouble = ZeroedMemory.Allocate<double>(ReservedCount);
            pReservedDWORD = ZeroedMemory.Allocate<UInt32>(ReservedCount);
        }

        public static void FreeMemory()
        {
            ZeroedMemory.Free(ref pChannelNo);
            ZeroedMemory.Free(ref pHighLimit);
            ZeroedMemory.Free(ref pLowLimit);
            ZeroedMemory.Free(ref pTerminalConfiguration);
            ZeroedMemory.Free(ref pCouplingType);
            ZeroedMemory.Free(ref pReservedDouble);
            ZeroedMemory.Free(ref pReservedDWORD);
        }
    }

    public static unsafe class TriggerParameters
    {
        const int ReservedCount = 4;        // Form1 writes elements 0 to 2

        public static Int32 TriggerMode;
        public static Int32 TriggerSource;
        public static Int32 TriggerEdge;
        public static double TriggerLevelPercent;
        public static double TriggerDelayPercent;
        public static Int32 ExtChannelNo;
        public static Int32 RecordMode;
        public static Int32 HardwareTrigger;
        public static double* pReservedDouble;
        public static UInt32* pReservedDWORD;

        public static void AllocateMemory()
        {
            pReservedDouble = ZeroedMemory.Allocate<double>(ReservedCount);
            pReservedDWORD = ZeroedMemory.Allocate<UInt32>(ReservedCount);
        }

        public static void FreeMemory()
        {
            ZeroedMemory.Free(ref pReservedDouble);
            ZeroedMemory.Free(ref pReservedDWORD);
        }
    }

    /// <summary>
    /// The record buffers and the results that the driver writes, one value per buffer each.
    /// AllocateMemory sizes them from SamplingParameters and RecordBufferCount, so it runs after
    /// those are set.
    /// </summary>
    public static unsafe class DAQData
    {
        const int ReservedCount = 4;

        public static Int32 RecordBufferCount;
        public static byte* ppRecordData;           // raw interleaved samples of every buffer
        public static Int32* pRecordDataCount;      // Unit: byte, one count per buffer
        public static double* RecordedTriggerLevelBefore;
        public static double* RecordedTriggerLevelAfter;
        public static double* RecordedTriggerLevel;
        public static UInt32* RecordedTimeStampInSeconds;
        public static UInt32* RecordedTimeStampInMilliSeconds;
        public static Int32* Status;
        public static double* pReservedDouble;
        public static UInt32* pReservedDWORD;
        public static UInt32 dwCallBack;            // window handle that receives the messages
        public static UInt32 fdwOpen;
        public static double* pCalibratedData;
        public static Int32 CalibrationMode;        // 0-raw integers, 1-interleaved EU, 2-EU grouped by channel

        public static void AllocateMemory()
        {
            long Samples = (long)RecordBufferCount * SamplingParameters.RecordLength * SamplingParameters.SamplingChannels;
            ppRecordData = ZeroedMemory.Allocate<byte>(Samples * (SamplingParameters.SamplingBitResolution / 8));
            pRecordDataCount = ZeroedMemory.Allocate<Int32>(RecordBufferCount);
            RecordedTriggerLevelBefore = ZeroedMemory.Allocate<double>(RecordBufferCount);
            RecordedTriggerLevelAfter = ZeroedMemory.Allocate<double>(RecordBufferCount);
            RecordedTriggerLevel = ZeroedMemory.Allocate<double>(RecordBufferCount);
            RecordedTimeStampInSeconds = ZeroedMemory.Allocate<UInt32>(RecordBufferCount);
            RecordedTimeStampInMilliSeconds = ZeroedMemory.Allocate<UInt32>(RecordBufferCount);
            Status = ZeroedMemory.Allocate<Int32>(RecordBufferCount);
            pReservedDouble = ZeroedMemory.Allocate<double>(ReservedCount);
            pReservedDWORD = ZeroedMemory.Allocate<UInt32>(ReservedCount);
            pCalibratedData = ZeroedMemory.Allocate<double>(Samples);
        }

        public static void FreeMemory()
        {
            ZeroedMemory.Free(ref ppRecordData);
            ZeroedMemory.Free(ref pRecordDataCount);
            ZeroedMemory.Free(ref RecordedTriggerLevelBefore);
            ZeroedMemory.Free(ref RecordedTriggerLevelAfter);
            ZeroedMemory.Free(ref RecordedTriggerLevel);
            ZeroedMemory.Free(ref RecordedTimeStampInSeconds);
            ZeroedMemory.Free(ref RecordedTimeStampInMilliSeconds);
            ZeroedMemory.Free(ref Status);
            ZeroedMemory.Free(ref pReservedDouble);
            ZeroedMemory.Free(ref pReservedDWORD);
            ZeroedMemory.Free(ref pCalibratedData);
        }
    }
}
