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
        public static void* Allocate(long Bytes)
        {
            byte* p = (byte*)Marshal.AllocHGlobal(new IntPtr(Bytes));
            for (long i = 0; i < Bytes; i++)
            {
                p[i] = 0;
            }
            return p;
        }

        public static void Free(void* p)
        {
            if (p != null)
            {
                Marshal.FreeHGlobal((IntPtr)p);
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
            pChannelNo = (Int16*)ZeroedMemory.Allocate(ChannelListLength * sizeof(Int16));
            pHighLimit = (double*)ZeroedMemory.Allocate(MaxChannels * sizeof(double));
            pLowLimit = (double*)ZeroedMemory.Allocate(MaxChannels * sizeof(double));
            pTerminalConfiguration = (Int16*)ZeroedMemory.Allocate(MaxChannels * sizeof(Int16));
            pCouplingType = (Int16*)ZeroedMemory.Allocate(MaxChannels * sizeof(Int16));
            pReservedDouble = (double*)ZeroedMemory.Allocate(ReservedCount * sizeof(double));
            pReservedDWORD = (UInt32*)ZeroedMemory.Allocate(ReservedCount * sizeof(UInt32));
        }

        public static void FreeMemory()
        {
            ZeroedMemory.Free(pChannelNo); pChannelNo = null;
            ZeroedMemory.Free(pHighLimit); pHighLimit = null;
            ZeroedMemory.Free(pLowLimit); pLowLimit = null;
            ZeroedMemory.Free(pTerminalConfiguration); pTerminalConfiguration = null;
            ZeroedMemory.Free(pCouplingType); pCouplingType = null;
            ZeroedMemory.Free(pReservedDouble); pReservedDouble = null;
            ZeroedMemory.Free(pReservedDWORD); pReservedDWORD = null;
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
            pReservedDouble = (double*)ZeroedMemory.Allocate(ReservedCount * sizeof(double));
            pReservedDWORD = (UInt32*)ZeroedMemory.Allocate(ReservedCount * sizeof(UInt32));
        }

        public static void FreeMemory()
        {
            ZeroedMemory.Free(pReservedDouble); pReservedDouble = null;
            ZeroedMemory.Free(pReservedDWORD); pReservedDWORD = null;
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
            ppRecordData = (byte*)ZeroedMemory.Allocate(Samples * (SamplingParameters.SamplingBitResolution / 8));
            pRecordDataCount = (Int32*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(Int32));
            RecordedTriggerLevelBefore = (double*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(double));
            RecordedTriggerLevelAfter = (double*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(double));
            RecordedTriggerLevel = (double*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(double));
            RecordedTimeStampInSeconds = (UInt32*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(UInt32));
            RecordedTimeStampInMilliSeconds = (UInt32*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(UInt32));
            Status = (Int32*)ZeroedMemory.Allocate(RecordBufferCount * sizeof(Int32));
            pReservedDouble = (double*)ZeroedMemory.Allocate(ReservedCount * sizeof(double));
            pReservedDWORD = (UInt32*)ZeroedMemory.Allocate(ReservedCount * sizeof(UInt32));
            pCalibratedData = (double*)ZeroedMemory.Allocate(Samples * sizeof(double));
        }

        public static void FreeMemory()
        {
            ZeroedMemory.Free(ppRecordData); ppRecordData = null;
            ZeroedMemory.Free(pRecordDataCount); pRecordDataCount = null;
            ZeroedMemory.Free(RecordedTriggerLevelBefore); RecordedTriggerLevelBefore = null;
            ZeroedMemory.Free(RecordedTriggerLevelAfter); RecordedTriggerLevelAfter = null;
            ZeroedMemory.Free(RecordedTriggerLevel); RecordedTriggerLevel = null;
            ZeroedMemory.Free(RecordedTimeStampInSeconds); RecordedTimeStampInSeconds = null;
            ZeroedMemory.Free(RecordedTimeStampInMilliSeconds); RecordedTimeStampInMilliSeconds = null;
            ZeroedMemory.Free(Status); Status = null;
            ZeroedMemory.Free(pReservedDouble); pReservedDouble = null;
            ZeroedMemory.Free(pReservedDWORD); pReservedDWORD = null;
            ZeroedMemory.Free(pCalibratedData); pCalibratedData = null;
        }
    }
}
