using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TestDAQ_CSharp
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Four bytes, two 16-bit words and one 32-bit word share the same storage, so bytes
        /// written one at a time can be read back as a word. On little-endian Windows, ch0 is the
        /// low byte of both w0 and dw.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct CH4WORD2DWORD1
        {
            [FieldOffset(0)]//Lowest Byte
            public byte ch0;
            [FieldOffset(1)]
            public byte ch1;
            [FieldOffset(2)]
            public byte ch2;
            [FieldOffset(3)]//Highest Byte
            public byte ch3;
            [FieldOffset(0)]//Lowest WORD
            public UInt16 w0;
            [FieldOffset(2)]//Highest WORD
            public UInt16 w1;
            [FieldOffset(0)]
            public UInt32 dw;
        };

        /// <summary>
        /// RunFlag means capture is wanted or running, StopFlag means the device has reported it is
        /// idle, and ExitFlag means a close was requested during capture.
        /// </summary>
        public bool RunFlag;
        public bool StopFlag;
        public bool ExitFlag;
        public bool DisplayInProgress;
        public int RecordedLength;
        const int MaxRecordLength = 100000;
        public double[] pADC_DataInEU_1 = new double[MaxRecordLength];
        public double[] pADC_DataInEU_2 = new double[MaxRecordLength];
        private System.Windows.Forms.Timer DisplayInProgressTimer = new System.Windows.Forms.Timer();

        public Form1()
        {
            InitializeComponent();
            RunFlag = false;
            StopFlag = true;
            ExitFlag = false;
            DisplayInProgress = false;
            // -1 marks that no buffer has been received yet.
            RecordedLength = -1;
            // This must come before SetParametersAndStart writes through the parameter pointers.
            // The memory is freed in Form1_FormClosed.
            SamplingParameters.AllocateMemory();
            TriggerParameters.AllocateMemory();
            DisplayInProgressTimer.Interval = 10;
            DisplayInProgressTimer.Tick += new EventHandler(DisplayInProgressTimerEvent);
            // The timer is enabled and then stopped, so it stays idle until a buffer message
            // starts it.
            DisplayInProgressTimer.Enabled = true;
            DisplayInProgressTimer.Stop();
        }
        /// <summary>
        /// This runs every 10 ms once a buffer has been handled. It acknowledges buffer 0 only
        /// once DisplayInProgress is clear (after the paint, or at once while minimized) and
        /// capture is still running, then stops itself. Until then it keeps ticking.
        /// </summary>
        private void DisplayInProgressTimerEvent(object source, EventArgs e)
        {
           if(DisplayInProgress == false)
           {
               if(RunFlag)
               {
                   DAQLV.Acknowledge(0);
               }
               DisplayInProgressTimer.Stop();
           }
        }//End Of DisplayInProgressTimerEvent

        private void StartStop_Click(object sender, EventArgs e)
        {
            // RunFlag is toggled first. SetParametersAndStart clears it again on failure, and
            // cleanup after Stop waits for the device's stop message.
            RunFlag = !RunFlag;
            if (RunFlag)
            {
                SetParametersAndStart();
            }
            else
            {
                DAQLV.Stop();
            }
        }

        /// <summary>
        /// Fills the parameter blocks for the selected device, passes the sampling, trigger and
        /// data settings to DAQLV in that order, then starts capture. RunFlag is cleared on every
        /// path that does not start.
        /// </summary>
        public unsafe void SetParametersAndStart()
        {
            // A new start is refused while a paint is pending or the previous capture has not yet
            // reported its stop, because only the stop message sets StopFlag back. RunFlag is
            // reset so the next click turns it on again.
            if (DisplayInProgress || (StopFlag == false))
            {
                RunFlag = false;
                return;
            }
            int iRet;
            switch (DeviceModel.SelectedIndex)
            {
                case 0:
                    // 441 samples at 44100 Hz give 10 ms per buffer.
                    SamplingParameters.SamplingFrequency = 44100; // /* Unit: Hz */
                    // Channels index 0 ("A") gives one channel and index 1 ("A&B") gives two, so
                    // the Channels items must stay in that order.
                    SamplingParameters.SamplingChannels = (UInt16)(Channels.SelectedIndex + 1);		//channels (1 or 2)
                    SamplingParameters.SamplingBitResolution = 24;		//bit resolution (8, 16, or 24)
                    SamplingParameters.RecordLength = 441;     /* Unit: sample,        Integer,  1 <= RecordLength */
                    // In the writes below, each p-array holds one entry per channel: element 0 for
                    // A and element 1 for B, reached by adding one element size to the pointer.
                    // Both entries are written even when only A is sampled. The limits are kept
                    // symmetric because the conversion and the plot scale by the high limit alone.
                    SamplingParameters.DeviceNo = 0;          /* Unit: NA */
                    *SamplingParameters.pChannelNo = (Int16)0;         	// Unit: NA, Integer,  0 <= pChannelNo[2] <= 15 or 32767(ALL CHANNELS)
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))) = (Int16)1;
                    (*SamplingParameters.pHighLimit) = 1.0;		// Unit: EU(Engineering Unit,V, Pa,), Float, High > Low
                    *(double*)((long)(SamplingParameters.pHighLimit) + (long)(sizeof(double))) = (double)(1);
                    *SamplingParameters.pLowLimit = (double)(-1);		// Unit: EU(Engineering Unit,V, Pa,), Float, Low < High
                    *(double*)((long)(SamplingParameters.pLowLimit) + (long)(sizeof(double))) = (double)(-1);
                    (*SamplingParameters.pTerminalConfiguration) = (Int16)(0);		        // 0-DIFF, 1-RSE, 2-NRSE
                    *(Int16*)((long)(SamplingParameters.pTerminalConfiguration) + (long)(sizeof(Int16))) = (Int16)(0);
                    *SamplingParameters.pCouplingType = (Int16)(0);				// 0-AC, 1-DC
                    *(Int16*)((long)(SamplingParameters.pCouplingType) + (long)(sizeof(Int16))) = (Int16)(0);

                    TriggerParameters.TriggerMode = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerSource = 0;  //0-Software, 1-External, 2-AI Channel, 3-Load Trigger NUMBER, 4-Network Source
                    TriggerParameters.TriggerEdge = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerLevelPercent = (double)(0);		//Unit: %, [-100.0,100.0], Trigger level
                    TriggerParameters.TriggerDelayPercent = (double)(0);	    //Unit: %, [0,100.0], Used for "Delayed Hardware Trigger" feature, that is, start recording "RecordLength*TriggerDelayPercent/100.0" samples before the Trigger position. When "RecordMode" is '1'(TriggerTimeMark), this field is not used!

                    TriggerParameters.ExtChannelNo = 0; 	// Used for External/Analog Edge trigger, 0<= ExtChannelNo <=10, "0" means "PFI0/Socket.1"...
                    TriggerParameters.RecordMode = 0;		//0-Normal, 1-TriggerTimeMark
                    TriggerParameters.HardwareTrigger = 0;	//0-Software, 1-Hardware

                    DAQData.RecordBufferCount = 1;
                    break;
                case 1:
                    SamplingParameters.SamplingFrequency = 44100; // /* Unit: Hz */
                    SamplingParameters.SamplingChannels = (UInt16)(Channels.SelectedIndex + 1);		//channels (1 or 2)
                    SamplingParameters.SamplingBitResolution = 16;		//bit resolution (8, 16, or 24)
                    SamplingParameters.RecordLength = 441;     /* Unit: sample,        Integer,  1 <= RecordLength */
                    // Unlike the other cases, the channel list also gets -1 after channels 0 and
                    // 1, and the same three values again from element 16. 0xFFFF needs unchecked
                    // to fit Int16. Reserved DWORD 0 is set to 1, and only bit 0 of reserved DWORD
                    // 3 is cleared, keeping its other bits.
                    SamplingParameters.DeviceNo = 0;          /* Unit: NA */
                    *SamplingParameters.pChannelNo = (Int16)0;         	// Unit: NA, Integer
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))) = (Int16)1;
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))+ (long)(sizeof(Int16))) = unchecked((Int16)0xFFFF);
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + 16 * (long)(sizeof(Int16))) = (Int16)0;
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + 17 * (long)(sizeof(Int16))) = (Int16)1;
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + 18 * (long)(sizeof(Int16))) = unchecked((Int16)0xFFFF);
                    (*SamplingParameters.pHighLimit) = 1.0;		// Unit: EU(Engineering Unit,V, Pa,), Float, High > Low
                    *(double*)((long)(SamplingParameters.pHighLimit) + (long)(sizeof(double))) = (double)(1);
                    *SamplingParameters.pLowLimit = (double)(-1);		// Unit: EU(Engineering Unit,V, Pa,), Float, Low < High
                    *(double*)((long)(SamplingParameters.pLowLimit) + (long)(sizeof(double))) = (double)(-1);
                    (*SamplingParameters.pTerminalConfiguration) = (Int16)(0);		        // 0-DIFF, 1-RSE, 2-NRSE
                    *(Int16*)((long)(SamplingParameters.pTerminalConfiguration) + (long)(sizeof(Int16))) = (Int16)(0);
                    *SamplingParameters.pCouplingType = (Int16)(0);				// 0-AC, 1-DC
                    *(Int16*)((long)(SamplingParameters.pCouplingType) + (long)(sizeof(Int16))) = (Int16)(0);
                    (*SamplingParameters.pReservedDWORD) = 1;
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + (long)(sizeof(UInt32)) + (long)(sizeof(UInt32)) + (long)(sizeof(UInt32)))) &= ~0x00000001;

                    TriggerParameters.TriggerMode = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerSource = 0;  //0-Software, 1-External, 2-AI Channel, 3-Load Trigger NUMBER, 4-Network Source
                    TriggerParameters.TriggerEdge = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerLevelPercent = (double)(0);		//Unit: %, [-100.0,100.0], Trigger level
                    TriggerParameters.TriggerDelayPercent = (double)(0);	    //Unit: %, [0,100.0], Used for "Delayed Hardware Trigger" feature, that is, start recording "RecordLength*TriggerDelayPercent/100.0" samples before the Trigger position. When "RecordMode" is '1'(TriggerTimeMark), this field is not used!

                    TriggerParameters.ExtChannelNo = 0; 	// Used for External/Analog Edge trigger, 0<= ExtChannelNo <=10, "0" means "PFI0/Socket.1"...
                    TriggerParameters.RecordMode = 0;		//0-Normal, 1-TriggerTimeMark
                    TriggerParameters.HardwareTrigger = 0;	//0-Software, 1-Hardware

                    DAQData.RecordBufferCount = 1;
                    break;
                case 2:
                    // 480 samples at 12000 Hz give 40 ms per buffer.
                    SamplingParameters.SamplingFrequency = 12000; 
                    SamplingParameters.SamplingChannels = (UInt16)(Channels.SelectedIndex + 1);		//channels (1 or 2)
                    SamplingParameters.SamplingBitResolution = 16;		//bit resolution (8, 16, or 24)
                    SamplingParameters.RecordLength = 480;  
                    SamplingParameters.DeviceNo = 0;          /* Unit: NA */
                    *SamplingParameters.pChannelNo = (Int16)0;         	// Unit: NA, Integer,  0 <= pChannelNo[2] <= 15 or 32767(ALL CHANNELS)
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))) = (Int16)1;
                    (*SamplingParameters.pHighLimit) = 10.0;		// Unit: EU(Engineering Unit,V, Pa,), Float, High > Low
                    *(double*)((long)(SamplingParameters.pHighLimit) + (long)(sizeof(double))) = (double)(10);
                    *SamplingParameters.pLowLimit = (double)(-10);		// Unit: EU(Engineering Unit,V, Pa,), Float, Low < High
                    *(double*)((long)(SamplingParameters.pLowLimit) + (long)(sizeof(double))) = (double)(-10);
                    (*SamplingParameters.pTerminalConfiguration) = (Int16)(1);		        // 0-DIFF, 1-RSE, 2-NRSE
                    *(Int16*)((long)(SamplingParameters.pTerminalConfiguration) + (long)(sizeof(Int16))) = (Int16)(1);
                    *SamplingParameters.pCouplingType = (Int16)(1);				// 0-AC, 1-DC
                    *(Int16*)((long)(SamplingParameters.pCouplingType) + (long)(sizeof(Int16))) = (Int16)(1);

                    TriggerParameters.TriggerMode = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerSource = 0;  //0-Software, 1-External, 2-AI Channel, 3-Load Trigger NUMBER, 4-Network Source
                    TriggerParameters.TriggerEdge = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerLevelPercent = (double)(0);		//Unit: %, [-100.0,100.0], Trigger level
                    TriggerParameters.TriggerDelayPercent = (double)(0);	    //Unit: %, [0,100.0], Used for "Delayed Hardware Trigger" feature, that is, start recording "RecordLength*TriggerDelayPercent/100.0" samples before the Trigger position. When "RecordMode" is '1'(TriggerTimeMark), this field is not used!

                    TriggerParameters.ExtChannelNo = 0; 	// Used for External/Analog Edge trigger, 0<= ExtChannelNo <=10, "0" means "PFI0/Socket.1"...
                    TriggerParameters.RecordMode = 0;		//0-Normal, 1-TriggerTimeMark
                    TriggerParameters.HardwareTrigger = 0;	//0-Software, 1-Hardware

                    DAQData.RecordBufferCount = 1;
                    break;
                case 3:
                    // 10000 samples at 1 MHz give 10 ms per buffer. Case 4 is the same apart from
                    // 16-bit resolution.
                    SamplingParameters.SamplingFrequency = 1000000; // DSO-2810 
                    SamplingParameters.SamplingChannels = (UInt16)(Channels.SelectedIndex + 1);		//channels (1 or 2)
                    SamplingParameters.SamplingBitResolution = 8;		//bit resolution (8, 16, or 24)
                    SamplingParameters.RecordLength = 10000;
                    // Reserved DWORD 1 is zeroed, and bits 0 and 1 are OR-ed into reserved DWORD
                    // 2, keeping its other bits. After the trigger fields, trigger reserved
                    // doubles 0 to 2 get 0, 0 and 10, and trigger reserved DWORDs 0 and 2 get 0.
                    SamplingParameters.DeviceNo = 0;          /* Unit: NA */
                    *SamplingParameters.pChannelNo = (Int16)0;         	// Unit: NA, Integer,  0 <= pChannelNo[2] <= 15 or 32767(ALL CHANNELS)
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))) = (Int16)1;
                    (*SamplingParameters.pHighLimit) = 20.0;		// Unit: EU(Engineering Unit,V, Pa,), Float, High > Low
                    *(double*)((long)(SamplingParameters.pHighLimit) + (long)(sizeof(double))) = (double)(20);
                    *SamplingParameters.pLowLimit = (double)(-20);		// Unit: EU(Engineering Unit,V, Pa,), Float, Low < High
                    *(double*)((long)(SamplingParameters.pLowLimit) + (long)(sizeof(double))) = (double)(-20);
                    (*SamplingParameters.pTerminalConfiguration) = (Int16)(0);		        // 0-DIFF, 1-RSE, 2-NRSE
                    *(Int16*)((long)(SamplingParameters.pTerminalConfiguration) + (long)(sizeof(Int16))) = (Int16)(0);
                    *SamplingParameters.pCouplingType = (Int16)(1);				// 0-AC, 1-DC
                    *(Int16*)((long)(SamplingParameters.pCouplingType) + (long)(sizeof(Int16))) = (Int16)(1);
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + 1 * (long)(sizeof(Int32)))) = (Int32)(0x00);
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + 2 * (long)(sizeof(Int32)))) |= (Int32)(0x01);  /* DSO-2810 */
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + 2 * (long)(sizeof(Int32)))) |= (Int32)(0x02);

                    TriggerParameters.TriggerMode = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerSource = 0;  //0-Software, 1-External, 2-AI Channel, 3-Load Trigger NUMBER, 4-Network Source
                    TriggerParameters.TriggerEdge = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerLevelPercent = (double)(10);		//Unit: %, [-100.0,100.0], Trigger level
                    TriggerParameters.TriggerDelayPercent = (double)(0);	    //Unit: %, [0,100], Used for "Delayed Hardware Trigger" feature, that is, start recording "RecordLength*TriggerDelayPercent/100" samples before the Trigger position. When "RecordMode" is '1'(TriggerTimeMark), this field is not used!
                    //relative to the trigger position (when TriggerDelayPercent is 0), 10% before the trigger position is recorded.
                    TriggerParameters.ExtChannelNo = 0; 	// Used for External/Analog Edge trigger, 0<= ExtChannelNo <=10, "0" means "PFI0/Socket.1"...
                    TriggerParameters.RecordMode = 0;		//0-Normal, 1-TriggerTimeMark
                    TriggerParameters.HardwareTrigger = 1;	//0-Software, 1-Hardware

                    (*TriggerParameters.pReservedDouble) = (double)(0);
                    *(double*)((long)(TriggerParameters.pReservedDouble) + (long)(sizeof(double))) = 0;
                    *(double*)((long)(TriggerParameters.pReservedDouble) + (long)(sizeof(double) + sizeof(double))) = 10;     /* DSO-2810 */
                    (*TriggerParameters.pReservedDWORD) = 0;	/* 0-Rising Edge or Positive Edge, 1-Falling Edge or Negative Edge */
                    (*(Int32*)((long)TriggerParameters.pReservedDWORD + 2 * (long)(sizeof(Int32)))) = (Int32)(0);
                    //Sampling mode = Continous
                    DAQData.RecordBufferCount = 1;
                    break;
                case 4:
                    SamplingParameters.SamplingFrequency = 1000000; // DSO-2820 
                    SamplingParameters.SamplingChannels = (UInt16)(Channels.SelectedIndex + 1);		//channels (1 or 2)
                    SamplingParameters.SamplingBitResolution = 16;		//bit resolution (8, 16, or 24)
                    SamplingParameters.RecordLength = 10000;
                    // This case makes the same reserved writes as case 3.
                    SamplingParameters.DeviceNo = 0;          /* Unit: NA */
                    *SamplingParameters.pChannelNo = (Int16)0;         	// Unit: NA, Integer,  0 <= pChannelNo[2] <= 15 or 32767(ALL CHANNELS)
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))) = (Int16)1;
                    (*SamplingParameters.pHighLimit) = 20.0;		// Unit: EU(Engineering Unit,V, Pa,), Float, High > Low
                    *(double*)((long)(SamplingParameters.pHighLimit) + (long)(sizeof(double))) = (double)(20);
                    *SamplingParameters.pLowLimit = (double)(-20);		// Unit: EU(Engineering Unit,V, Pa,), Float, Low < High
                    *(double*)((long)(SamplingParameters.pLowLimit) + (long)(sizeof(double))) = (double)(-20);
                    (*SamplingParameters.pTerminalConfiguration) = (Int16)(0);		        // 0-DIFF, 1-RSE, 2-NRSE
                    *(Int16*)((long)(SamplingParameters.pTerminalConfiguration) + (long)(sizeof(Int16))) = (Int16)(0);
                    *SamplingParameters.pCouplingType = (Int16)(1);				// 0-AC, 1-DC
                    *(Int16*)((long)(SamplingParameters.pCouplingType) + (long)(sizeof(Int16))) = (Int16)(1);
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + 1 * (long)(sizeof(Int32)))) = (Int32)(0x00);
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + 2 * (long)(sizeof(Int32)))) |= (Int32)(0x01);
                    (*(Int32*)((long)SamplingParameters.pReservedDWORD + 2 * (long)(sizeof(Int32)))) |= (Int32)(0x02);

                    TriggerParameters.TriggerMode = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerSource = 0;  //0-Software, 1-External, 2-AI Channel, 3-Load Trigger NUMBER, 4-Network Source
                    TriggerParameters.TriggerEdge = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerLevelPercent = (double)(10);		//Unit: %, [-100.0,100.0], Trigger level
                    TriggerParameters.TriggerDelayPercent = (double)(0);	    //Unit: %, [0,100], Used for "Delayed Hardware Trigger" feature, that is, start recording "RecordLength*TriggerDelayPercent/100" samples before the Trigger position. When "RecordMode" is '1'(TriggerTimeMark), this field is not used!
                    //relative to the trigger position (when TriggerDelayPercent is 0), 10% before the trigger position is recorded.
                    TriggerParameters.ExtChannelNo = 0; 	// Used for External/Analog Edge trigger, 0<= ExtChannelNo <=10, "0" means "PFI0/Socket.1"...
                    TriggerParameters.RecordMode = 0;		//0-Normal, 1-TriggerTimeMark
                    TriggerParameters.HardwareTrigger = 1;	//0-Software, 1-Hardware

                    (*TriggerParameters.pReservedDouble) = (double)(0);
                    *(double*)((long)(TriggerParameters.pReservedDouble) + (long)(sizeof(double))) = 0;
                    *(double*)((long)(TriggerParameters.pReservedDouble) + (long)(sizeof(double) + sizeof(double))) = 10;
                    (*TriggerParameters.pReservedDWORD) = 0;	/* 0-Rising Edge or Positive Edge, 1-Falling Edge or Negative Edge */
                    (*(Int32*)((long)TriggerParameters.pReservedDWORD + 2 * (long)(sizeof(Int32)))) = (Int32)(0);
                    //Sampling mode = Continous
                    DAQData.RecordBufferCount = 1;
                    break;
                case 5:
                    // 10000 samples at 50 MHz cover 200 microseconds per buffer.
                    SamplingParameters.SamplingFrequency = 50000000; // /* Unit: Hz */
                    SamplingParameters.SamplingChannels = (UInt16)(Channels.SelectedIndex + 1);		//channels (1 or 2)
                    SamplingParameters.SamplingBitResolution = 8;		//bit resolution (8, 16, or 24)
                    SamplingParameters.RecordLength = 10000;     /* Unit: sample,        Integer,  1 <= RecordLength */
                    SamplingParameters.DeviceNo = 0;          /* Unit: NA */
                    *SamplingParameters.pChannelNo = (Int16)0;         	// Unit: NA, Integer,  0 <= pChannelNo[2] <= 15 or 32767(ALL CHANNELS)
                    *(Int16*)((long)(SamplingParameters.pChannelNo) + (long)(sizeof(Int16))) = (Int16)1;
                    (*SamplingParameters.pHighLimit) = 2.0;		// Unit: EU(Engineering Unit,V, Pa,), Float, High > Low
                    *(double*)((long)(SamplingParameters.pHighLimit) + (long)(sizeof(double))) = (double)(2);
                    *SamplingParameters.pLowLimit = (double)(-2);		// Unit: EU(Engineering Unit,V, Pa,), Float, Low < High
                    *(double*)((long)(SamplingParameters.pLowLimit) + (long)(sizeof(double))) = (double)(-2);
                    (*SamplingParameters.pTerminalConfiguration) = (Int16)(0);		        // 0-DIFF, 1-RSE, 2-NRSE
                    *(Int16*)((long)(SamplingParameters.pTerminalConfiguration) + (long)(sizeof(Int16))) = (Int16)(0);
                    *SamplingParameters.pCouplingType = (Int16)(0);				// 0-AC, 1-DC
                    *(Int16*)((long)(SamplingParameters.pCouplingType) + (long)(sizeof(Int16))) = (Int16)(0);

                    TriggerParameters.TriggerMode = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerSource = 0;  //0-Software, 1-External, 2-AI Channel, 3-Load Trigger NUMBER, 4-Network Source
                    TriggerParameters.TriggerEdge = 0;	//0-Disable, 1-Enable
                    TriggerParameters.TriggerLevelPercent = (double)(0);		//Unit: %, [-100.0,100.0], Trigger level
                    TriggerParameters.TriggerDelayPercent = (double)(0);	    //Unit: %, [0,100.0], Used for "Delayed Hardware Trigger" feature, that is, start recording "RecordLength*TriggerDelayPercent/100.0" samples before the Trigger position. When "RecordMode" is '1'(TriggerTimeMark), this field is not used!

                    TriggerParameters.ExtChannelNo = 0; 	// Used for External/Analog Edge trigger, 0<= ExtChannelNo <=10, "0" means "PFI0/Socket.1"...
                    TriggerParameters.RecordMode = 0;		//0-Normal, 1-TriggerTimeMark
                    TriggerParameters.HardwareTrigger = 1;	//0-Software, 1-Hardware

                    DAQData.RecordBufferCount = 1;
                    break;
            }//End Of switch (DeviceModel.SelectedIndex)
            // This runs after the switch, so it overrides whatever a case wrote to the first
            // reserved trigger double. No case here selects source 3.
            if (TriggerParameters.TriggerSource == 3)
            {
                *TriggerParameters.pReservedDouble = (double)0;
            }
            // The EU arrays hold MaxRecordLength samples per channel, so longer records are
            // refused before any memory or device setup. Every device case uses at most 10000.
            if (SamplingParameters.RecordLength > MaxRecordLength)
            {
                RunFlag = false;
                return;
            }
            // This must come before SetDAQData, which receives pointers into this memory. The
            // memory is freed by the stop-message handler, or below when Start fails.
            DAQData.AllocateMemory();
            DAQLV.SetSamplingParameters(SamplingParameters.SamplingFrequency,
                                        SamplingParameters.SamplingChannels,
                                        SamplingParameters.SamplingBitResolution,
                                        SamplingParameters.RecordLength,
                                        SamplingParameters.DeviceNo,
                                        SamplingParameters.pChannelNo, SamplingParameters.pHighLimit,
                                        SamplingParameters.pLowLimit, SamplingParameters.pTerminalConfiguration,
                                        SamplingParameters.pCouplingType, SamplingParameters.pReservedDouble, SamplingParameters.pReservedDWORD);
            DAQLV.SetTriggerParameters(TriggerParameters.TriggerMode, TriggerParameters.TriggerSource,
                                        TriggerParameters.TriggerEdge, TriggerParameters.TriggerLevelPercent,
                                        TriggerParameters.TriggerDelayPercent, TriggerParameters.ExtChannelNo,
                                        TriggerParameters.RecordMode, TriggerParameters.HardwareTrigger,
                                        TriggerParameters.pReservedDouble, TriggerParameters.pReservedDWORD);
            DAQData.dwCallBack = (UInt32)(this.Handle.ToInt32());
            DAQData.CalibrationMode = 2;
            DAQData.fdwOpen = 0;		// Low-Byte "0" means "NON-Shareable mode", "1" means "Shareable mode"
            DAQLV.SetDAQData(DAQData.ppRecordData, DAQData.pRecordDataCount, DAQData.RecordBufferCount,
                             DAQData.RecordedTriggerLevelBefore, DAQData.RecordedTriggerLevelAfter, DAQData.RecordedTriggerLevel,
                             DAQData.RecordedTimeStampInSeconds, DAQData.RecordedTimeStampInMilliSeconds, DAQData.Status,
                             DAQData.pReservedDouble, DAQData.pReservedDWORD, DAQData.dwCallBack, DAQData.fdwOpen,
                             DAQData.pCalibratedData, DAQData.CalibrationMode);
            // Any nonzero return aborts with RunFlag cleared. Codes outside -6 to -1 abort without
            // a message.
            iRet = DAQLV.Start();// Ready for receiving data !
            if (iRet != 0)
            {// Failure !
                switch (iRet)
                {
                    case -6:    // Range not supported
                        MessageBox.Show("Range not supported!");
                        break;
                    case -5:   // Trigger Delay Percentage not supported !
                        MessageBox.Show("Trigger Delay Percentage not supported!");
                        break;
                    case -4:    // DAQ Card not found
                        MessageBox.Show("DAQ card not found!");
                        break;
                    case -3:  // Buffer Size exceeded !
                        MessageBox.Show("Buffer Size exceeded!");
                        break;
                    case -2:  // Sampling Frequency not supported !
                        MessageBox.Show("Sampling Frequency not supported!");
                        break;
                    case -1:        // Fail to start DAQ !
                        MessageBox.Show("Fail to start DAQ!");
                        break;
                }//End Of switch (iRet)
                DAQData.FreeMemory();
                RunFlag = false;
                return;
            }//End Of Failure !
            // StopFlag is cleared only after a successful start. Failures leave it true, so the
            // user can retry at once.
            StopFlag = false; 
        }//End Of SetParametersAndStart

        private void Form1_Load(object sender, EventArgs e)
        {
            // The item order must match the case numbers in SetParametersAndStart and
            // DeviceModel_SelectedIndexChanged.
            DeviceModel.Items.Add("Sound Card MME");
            DeviceModel.Items.Add("Sound Card ASIO");
            DeviceModel.Items.Add("NI USB-6009");
            DeviceModel.Items.Add("VT DSO-2810");
            DeviceModel.Items.Add("VT DSO-2820");
            DeviceModel.Items.Add("My DAQ Deice Type 1");
            DeviceModel.SelectedIndex = 0;
            Channels.Items.Add("A");
            Channels.Items.Add("A&B");
            Channels.SelectedIndex = 0;
        }

        /// <summary>
        /// This fires when Form1_Load sets SelectedIndex to 0, so type 0 is set at startup. The
        /// combo box is disabled during capture, so the type cannot change mid-run.
        /// </summary>
        private void DeviceModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (DeviceModel.SelectedIndex)
            {
                case 0:
                    DAQLV.SetDAQType(0); // DEVICE_TYPE_ID_SOUND_CARD_MME
                    break;
                case 1:
		            DAQLV.SetDAQType(1);  // DEVICE_TYPE_ID_SOUND_CARD_ASIO
                    break;
                case 2:
                    DAQLV.SetDAQType(2);  // DEVICE_TYPE_ID_NI_USB_6009
                    break;
                case 3:
                    // Both oscilloscope entries select type 7. In SetParametersAndStart they
                    // differ only by 8-bit versus 16-bit resolution.
                    DAQLV.SetDAQType(7);  // DEVICE_TYPE_ID_VT_DSO_2810
                    break;
                case 4:
                    DAQLV.SetDAQType(7);  // DEVICE_TYPE_ID_VT_DSO_2820
                    break;
                case 5:
                    DAQLV.SetDAQType(9);  // DEVICE_TYPE_ID_MyDAQ_1
                    break;
            }//End Of switch (DeviceModel.SelectedIndex)
        }//End Of DeviceModel_SelectedIndexChanged

        /// <summary>
        /// Converts the raw interleaved integer samples in the record buffer to engineering units
        /// in the two EU arrays. Resolutions other than 8, 16 and 24 leave the arrays unchanged.
        /// </summary>
        public unsafe void DAQBufferToCalibratedChannelData()
        {
            int i;
            int SingleSampleSize;
            double Datum;
            CH4WORD2DWORD1 InRecord;

            InRecord = new CH4WORD2DWORD1();
            // This is the byte size of one interleaved frame: channels times bytes per sample.
            // With two channels at 24 bits a frame is 6 bytes, with channel A at offsets 0 to 2
            // and channel B at 3 to 5.
            SingleSampleSize = SamplingParameters.SamplingChannels * (SamplingParameters.SamplingBitResolution / 8);
            if (SamplingParameters.SamplingBitResolution == 8)
            {// 8-bit unsigned integer
                for (i = 0; i < SamplingParameters.RecordLength; i++)
                {
                    Datum = *(DAQData.ppRecordData + (i * SingleSampleSize));
                    // 8-bit samples are unsigned with 128 as zero: 0 gives minus the high limit
                    // and 255 gives 127/128 of it.
                    Datum = (Datum - 128.0) / 128.0 * *SamplingParameters.pHighLimit;
                    pADC_DataInEU_1[i] = Datum;
                }//End Of i
                if (SamplingParameters.SamplingChannels > 1)
                {
                    for (i = 0; i < SamplingParameters.RecordLength; i++)
                    {
                        Datum = *(DAQData.ppRecordData + (i * SingleSampleSize + 1));
                        // The second double of pHighLimit is channel B's limit.
                        Datum = (Datum - 128.0) / 128.0 * *(SamplingParameters.pHighLimit + 1);
                        pADC_DataInEU_2[i] = Datum;
                    }//End Of i
                }//End Of SamplingChannels > 1
            }//End Of 8-bit unsigned
            else if (SamplingParameters.SamplingBitResolution == 16)
            {// 16-bit signed integer
                for (i = 0; i < SamplingParameters.RecordLength; i++)
                {
                    // The low byte goes first, matching the little-endian overlay of w0.
                    InRecord.ch0 = *(DAQData.ppRecordData + (i * SingleSampleSize));
                    InRecord.ch1 = *(DAQData.ppRecordData + (i * SingleSampleSize + 1));
                    // Adding 32768 in 16-bit unsigned arithmetic flips the sign bit, so the
                    // two's-complement sample becomes offset binary, and the lines below subtract
                    // 32768 again. Example: raw 0xFFFF (-1) becomes 32767, giving -1/32768 of the
                    // high limit. Raw 0x8000 becomes 0, giving exactly minus the high limit.
                    InRecord.w0 = (ushort)(InRecord.w0 + 32768);
                    Datum = InRecord.w0;
                    Datum = (Datum - 32768.0) / 32768.0 * *SamplingParameters.pHighLimit;
                    pADC_DataInEU_1[i] = Datum;
                }//End Of i
                if (SamplingParameters.SamplingChannels > 1)
                {
                    for (i = 0; i < SamplingParameters.RecordLength; i++)
                    {
                        // Channel B's 16-bit sample occupies bytes 2 and 3 of each frame.
                        InRecord.ch0 = *(DAQData.ppRecordData + (i * SingleSampleSize + 2));
                        InRecord.ch1 = *(DAQData.ppRecordData + (i * SingleSampleSize + 3));
                        InRecord.w0 = (ushort)(InRecord.w0 + 32768);
                        Datum = InRecord.w0;
                        Datum = (Datum - 32768.0) / 32768.0 * *(SamplingParameters.pHighLimit + 1);
                        pADC_DataInEU_2[i] = Datum;
                    }//End Of i
                }//End Of SamplingChannels > 1
            }//End Of 16-bit signed integer
            else if (SamplingParameters.SamplingBitResolution == 24)
            {// 24-bit signed integer
                for (i = 0; i < SamplingParameters.RecordLength; i++)
                {
                    InRecord.ch0 = *(DAQData.ppRecordData + (i * SingleSampleSize));
                    InRecord.ch1 = *(DAQData.ppRecordData + (i * SingleSampleSize + 1));
                    InRecord.ch2 = *(DAQData.ppRecordData + (i * SingleSampleSize + 2));
                    // This is the same offset step on 24 bits. The mask drops the carry into the
                    // top byte, and since ch3 is never written, that byte must stay zero for every
                    // later sample. Example: raw 0xFFFFFF becomes 0x7FFFFF (8388607), giving
                    // -1/8388608 of the high limit. Raw 0x000001 becomes 0x800001.
                    InRecord.dw = (InRecord.dw + 8388608) & 0x00FFFFFF;
                    Datum = InRecord.dw;
                    Datum = (Datum - 8388608.0) / 8388608.0 * *SamplingParameters.pHighLimit;
                    pADC_DataInEU_1[i] = Datum;
                }//End Of i
                if (SamplingParameters.SamplingChannels > 1)
                {
                    for (i = 0; i < SamplingParameters.RecordLength; i++)
                    {
                        InRecord.ch0 = *(DAQData.ppRecordData + (i * SingleSampleSize + 3));
                        InRecord.ch1 = *(DAQData.ppRecordData + (i * SingleSampleSize + 4));
                        InRecord.ch2 = *(DAQData.ppRecordData + (i * SingleSampleSize + 5));
                        InRecord.dw = (InRecord.dw + 8388608) & 0x00FFFFFF;
                        Datum = InRecord.dw;
                        Datum = (Datum - 8388608.0) / 8388608.0 * *(SamplingParameters.pHighLimit + 1);
                        pADC_DataInEU_2[i] = Datum;
                    }//End Of i
                }//End Of SamplingChannels > 1
            }//End Of 24-bit signed integer
        }//End Of DAQBufferToCalibratedChannelData

        protected override unsafe void WndProc(ref System.Windows.Forms.Message m)
        {
            switch(m.Msg)
            {
                // The form's window handle is passed as dwCallBack, and this switch reacts to
                // message numbers from WM_USER (1024) up. 1024 is treated as capture started:
                // device and channel selection stay locked until 1026 or 1027.
                case 1024:
                    StartStop.Text = "Stop";
                    DeviceModel.Enabled = false;
                    Channels.Enabled = false;
                    break;
                // For a filled buffer, the data are converted or copied into the EU arrays, a
                // repaint is requested and the acknowledgment timer is started. Nothing happens if
                // RunFlag is already cleared or the buffer is empty.
                case 1025:
                    if (RunFlag == true)
                    {
                        int WhichBuffer;
                        // WParam carries the buffer index. Any value outside 0 to
                        // RecordBufferCount-1 falls back to 0, which keeps the pRecordDataCount
                        // read in range. Every device case sets RecordBufferCount to 1, so with
                        // those settings the index is 0.
                        if ((m.WParam.ToInt32() < DAQData.RecordBufferCount) && (m.WParam.ToInt32() >= 0))
                        {
                            WhichBuffer = m.WParam.ToInt32();
                        }
                        else
                        {
                            WhichBuffer = 0;
                        }
                        if (DAQData.pRecordDataCount[WhichBuffer] != 0)
                        {
                            int j;
                            // This flag is set here and cleared at the end of Form1_Paint. The
                            // timer started below waits on it, and SetParametersAndStart refuses
                            // to start while it is set. A minimized window gets no paint, so the
                            // flag stays clear and the next buffer is acknowledged at once.
                            DisplayInProgress = (this.WindowState != FormWindowState.Minimized);
                            // Modes 2 and 3 take a single buffer: capture is stopped before the
                            // data are processed, so later buffer messages are ignored. Every
                            // device case sets mode 0.
                            if (TriggerParameters.TriggerMode == 2 || TriggerParameters.TriggerMode == 3)
                            {
                                RunFlag = false;
                                DAQLV.Stop();
                            }   
                            // pRecordDataCount is divided by the frame size, so it is taken as a
                            // byte count. Example: two channels at 24 bits with 2646 bytes gives
                            // 441 frames.
                            RecordedLength = DAQData.pRecordDataCount[WhichBuffer] / (SamplingParameters.SamplingChannels * (SamplingParameters.SamplingBitResolution / 8));
                            // SetParametersAndStart sets CalibrationMode to 2, so with that value
                            // neither the raw-integer conversion nor the interleaved copy is used.
                            if (DAQData.CalibrationMode == 0)
                            {
                                DAQBufferToCalibratedChannelData();
                            }
                            else if (DAQData.CalibrationMode == 1)
                            {// The data in buffer are samples in engineering unit(EU)
                                for (j = 0; j < SamplingParameters.RecordLength; j++)
                                {
                                    // In this mode the samples are interleaved: sample j of
                                    // channel c is at j times the channel count plus c.
                                    pADC_DataInEU_1[j] = DAQData.pCalibratedData[j * SamplingParameters.SamplingChannels + 0];
                                }//End Of j
                                if (SamplingParameters.SamplingChannels > 1)
                                {
                                    for (j = 0; j < SamplingParameters.RecordLength; j++)
                                    {
                                        pADC_DataInEU_2[j] = DAQData.pCalibratedData[j * SamplingParameters.SamplingChannels + 1];
                                    }//End Of j
                                }
                            }//End Of CalibrationMode == 1
                            else if (DAQData.CalibrationMode == 2)
                            {// The data in buffer are samples in millivolt units(mV)
                                for (j = 0; j < SamplingParameters.RecordLength; j++)
                                {
                                    // In this mode the samples are grouped by channel, not
                                    // interleaved. Channel A fills the first RecordLength doubles
                                    // and channel B starts right after, at index 441 for the
                                    // sound-card settings.
                                    pADC_DataInEU_1[j] = DAQData.pCalibratedData[j + 0];
                                }//End Of j
                                if (SamplingParameters.SamplingChannels > 1)
                                {
                                    for (j = 0; j < SamplingParameters.RecordLength; j++)
                                    {
                                        pADC_DataInEU_2[j] = *(DAQData.pCalibratedData + j + SamplingParameters.RecordLength);
                                    }//End Of j
                                }//End Of SamplingChannels > 1
                            }
                            // Invalidate only queues the paint. The timer started next waits for
                            // that paint to finish, unless the window is minimized.
                            this.Invalidate();
                            DisplayInProgressTimer.Start();
                        }//End Of pRecordDataCount[WhichBuffer]
                    }//End Of RunFlag == true
                    break;
                case 1026:
                case 1027:
                    // RunFlag is still set only if the stop did not come through StartStop_Click,
                    // which clears the flag before calling Stop.
                    if (RunFlag == true)
                    {// Which means that DAQLV_Stop was called, not normal end
                        RunFlag = false;
                        DAQLV.Stop();
                    }
                    // This pairs with DAQData.AllocateMemory in SetParametersAndStart, so each
                    // successful start is balanced by one of these stop messages.
                    DAQData.FreeMemory();
                    if (ExitFlag == true)
                    {
                        // The flag is cleared before Exit because Exit raises FormClosing again.
                        // RunFlag is false by then, so that close goes through.
                        ExitFlag = false;
                        Application.Exit();
                    }
                    StopFlag = true;
                    StartStop.Text = "Run";
                    DeviceModel.Enabled = true;
                    Channels.Enabled = true;
                    break;
            }// End Switch
            base.WndProc(ref m);
        }//End Of WndProc

        private unsafe void Form1_Paint(object sender, PaintEventArgs e)
        {
            // Nothing has been received yet (RecordedLength starts at -1). DisplayInProgress is
            // still cleared so the acknowledgment is not held back.
            if (RecordedLength <= 0)
            {
                DisplayInProgress = false;
                return;
            }
            int i;
            Rectangle DisplayArea;
            int x0, y0, x1, y1;
            DisplayArea = new Rectangle();
            Pen BluePen = new Pen(Color.FromArgb(0, 0, 255));
            Pen RedPen = new Pen(Color.FromArgb(255, 0, 0));
            DisplayArea.X = this.ClientRectangle.X + 50;
            DisplayArea.Y = this.ClientRectangle.Y + 50;
            DisplayArea.Width = this.ClientRectangle.Width - 100;
            DisplayArea.Height = this.ClientRectangle.Height - 100;
            x0 = DisplayArea.X;
            // The value divided by the high limit, from -1 to +1, is mapped onto the area height
            // with +1 at the top. At the designer's 1480×518 client size the plot is 1380×418 at
            // (50,50), so a full-scale positive sample lands at y = 50 and zero at y = 259.
            y0 = DisplayArea.Y + DisplayArea.Height / 2 - (int)(pADC_DataInEU_1[0] / *SamplingParameters.pHighLimit * DisplayArea.Height / 2.0);
            for (i = 1; i < SamplingParameters.RecordLength; i++)
            {
                // The samples are spread over RecordLength-1 segments. With 441 samples, sample
                // 440 lands on the right edge at x = 1430.
                x1 = DisplayArea.X + (int)((double)(i) / (SamplingParameters.RecordLength - 1) * DisplayArea.Width);
                y1 = DisplayArea.Y + DisplayArea.Height / 2 - (int)(pADC_DataInEU_1[i] / *SamplingParameters.pHighLimit * DisplayArea.Height / 2.0);
                e.Graphics.DrawLine(BluePen, x0, y0, x1, y1);
                x0 = x1;
                y0 = y1;
            }//End Of i
            if (SamplingParameters.SamplingChannels > 1)
            {
                x0 = DisplayArea.X;
                y0 = DisplayArea.Y + DisplayArea.Height / 2 - (int)(pADC_DataInEU_2[0] / *(SamplingParameters.pHighLimit + 1) * DisplayArea.Height / 2.0);
                for (i = 1; i < SamplingParameters.RecordLength; i++)
                {
                    x1 = DisplayArea.X + (int)((double)(i) / (SamplingParameters.RecordLength - 1) * DisplayArea.Width);
                    y1 = DisplayArea.Y + DisplayArea.Height / 2 - (int)(pADC_DataInEU_2[i] / *(SamplingParameters.pHighLimit + 1) * DisplayArea.Height / 2.0);
                    e.Graphics.DrawLine(RedPen, x0, y0, x1, y1);
                    x0 = x1;
                    y0 = y1;
                }//End Of i
            }
            // This is cleared only after both traces are drawn, which releases the timer's
            // acknowledgment.
            DisplayInProgress = false;
            BluePen.Dispose();
            RedPen.Dispose();
        }//End Of Paint

        /// <summary>
        /// Closing during capture is cancelled and turned into a stop. The stop-message handler in
        /// WndProc then exits once the device has reported the stop.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (RunFlag == true)
            {
                ExitFlag = true;
                StartStop_Click(sender, e);
                e.Cancel = true;
            }
        }//End Of Form1_FormClosing

        /// <summary>
        /// This runs only after capture has stopped, because FormClosing cancels the close while
        /// RunFlag is set.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            SamplingParameters.FreeMemory();
            TriggerParameters.FreeMemory();  
        }//End Of Form1_FormClosed
    }
}
