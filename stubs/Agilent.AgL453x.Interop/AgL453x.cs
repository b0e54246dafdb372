// Stand-in for the AgL453x digitizer's driver and instrument, which cannot be had here: it opens only a
// simulated session, whose input is a sine on each channel. Each sub-object (Identity, Channel, ...) is
// the session itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.AgL453x.Interop
{
    public enum AgL453xCouplingEnum { AgL453xCouplingIVI4AC }
    public enum AgL453xChannelFilterEnum { AgL453xChannelFilterIVI4FiftyMegaHertz }
    public enum AgL453xArmSourceEnum { AgL453xArmSourceIVI4Immediate }
    public enum AgL453xTriggerSourceEnum { AgL453xTriggerSourceIVI4External1 }

    public class AgL453xClass : AgL453x { }

    public class AgL453x
    {
        private readonly Dictionary<int, double> ranges = new Dictionary<int, double>();
        private double sampleRate;
        private long samplesPerRecord;
        private int numRecords;
        private bool initiated;

        public AgL453x Identity => this;
        public AgL453x Channel => this;
        public AgL453x Acquisition => this;
        public AgL453x Arm => this;
        public AgL453x Trigger => this;
        public AgL453x Measurement => this;
        public AgL453x System => this;
        public AgL453x Waveform => this;
        public AgL453x Utility => this;

        public string Identifier => "AgL453x (stand-in)";
        public string Revision => "0.1 (stand-in)";
        public string Vendor => "none (stand-in)";
        public string InstrumentModel => "simulated digitizer";
        public string InstrumentFirmwareRevision => "simulated";
        public string InstrumentManufacturer => "none (simulation)";

        public bool Initialized { get; private set; }
        public AgL453xTriggerSourceEnum Source { get; set; }

        public void Initialize(string resourceName, bool idQuery, bool reset, string optionString)
        {
            if (!optionString.Split(',').Any(o => o.Replace(" ", "").Equals("Simulate=true", StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException("No instrument can be reached at " + resourceName + ": only a simulated session (Simulate=true) opens.");
            Initialized = true;
        }

        public void Close() => Initialized = false;

        /// <summary>
        /// The stub keeps only the range; coupling and filter are ignored, where a real driver
        /// would set them on the instrument.
        /// </summary>
        public void Configure(string channelList, double range, AgL453xCouplingEnum coupling, AgL453xChannelFilterEnum filter)
        {
            foreach (string channel in channelList.Split(','))
                ranges[int.Parse(channel)] = range;
        }

        /// <summary>
        /// Pre-trigger samples, holdoff and delay are ignored here, unlike a real driver, which
        /// configures them.
        /// </summary>
        public void Configure(double sampleRate, long samplesPerRecord, long preTriggerSamples, int numRecords, double triggerHoldoff, double triggerDelay)
        {
            this.sampleRate = sampleRate;
            this.samplesPerRecord = samplesPerRecord;
            this.numRecords = numRecords;
        }

        // The simulated arm is always immediate.
        public void SetSource(AgL453xArmSourceEnum source, int count) { }

        // The simulated trigger fires at once, so the records are acquired here.
        public void Initiate() => initiated = true;

        /// <summary>
        /// Empty in this stub, so it returns at once; in an IVI driver this call blocks until the
        /// operation finishes or the time runs out.
        /// </summary>
        public void WaitForOperationComplete(int maxTimeMilliseconds) { }

        public double[] FetchVoltageData(string channelList, long startSample, long numSamples, string recordList, int maxTimeMilliseconds)
        {
            if (!initiated)
                throw new InvalidOperationException("No acquisition was initiated.");
            if (startSample < 0 || numSamples < 0 || startSample + numSamples > samplesPerRecord)
                throw new ArgumentOutOfRangeException(nameof(numSamples), "Samples past the end of a record.");
            var data = new List<double>();
            foreach (string channelName in channelList.Split(','))
            {
                int channel = int.Parse(channelName);
                if (!ranges.TryGetValue(channel, out double range))
                    throw new ArgumentException("Channel " + channel + " was not configured.");
                foreach (string recordName in recordList.Split(','))
                {
                    int record = int.Parse(recordName);
                    if (record < 1 || record > numRecords)
                        throw new ArgumentOutOfRangeException(nameof(recordList), "Record " + record + " is outside 1.." + numRecords + ".");
                    for (long sample = startSample; sample < startSample + numSamples; sample++)
                        data.Add(range / 4 * Math.Sin(2 * Math.PI * 1000 * channel * ((record - 1) * samplesPerRecord + sample) / sampleRate));
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Always gives code 0 here, whereas a real driver reads the instrument's error queue.
        /// </summary>
        public void ErrorQuery(ref int code, ref string message)
        {
            code = 0;
            message = "No error (simulated instrument)";
        }
    }
}
