/*
 * Holds one sampled signal, either as raw unsigned 16-bit values or as doubles, along with its
 * rate, duration, identity and labelling metadata. Each constructor calls Init to reset metadata,
 * copies the caller's array into a new one, and marks the sample as not stored in the database
 * with a fresh GUID. Data is kept in memory on demand: IsMissingData checks the array selected by
 * SampleType, LazyLoadData calls the LazyLoaderFunctionDel delegate to fill it, and UnloadData
 * drops it again. ProcessSample ties these together so a transform sees loaded data, and it
 * releases only data that it loaded itself.
 */
using System;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// Signal plus metadata. SampleType picks the resident array: UINT16 means SamplesUInt16, YDOUBLE means
    /// SamplesDouble. Only the array matching SampleType counts as loaded.
    /// </summary>
    public partial class SamplesContainer : ISamplesContainer
    {
        /// <summary>
        /// _NSamples backs NSamples and is set from the input array length in each constructor;
        /// UnloadData leaves it unchanged, so the count stays available while the array is null.
        /// </summary>
        private int  _NSamples;
        private ushort[] _samplesUInt16;
        private double[] _samplesDouble;
        private double _durationInSeconds;
        private double _yMax;
        private Guid _GUID;

        // Function pointer invoked every time this sample needs access to the underlying sample data
        public Func<SamplesContainer, bool> LazyLoaderFunctionDel;


        public string ItemNumber
        { get; set; }

        public string SerialNumber
        { get; set; }

        public string WeldmentNumber
        { get; set; }

        public string Provenance
        { get; set; }

        public bool IsSyntheticSample
        {
            get;
            set;
        }

        /// <summary>
        /// Constructors set this to CommonConstants.NotInDB, so a new container is marked as not
        /// yet stored.
        /// </summary>
        public long SampleDBID
        { get; set; }

        public double Scale
        { get; set; }


        public double Offset
        { get; set; }


        public string Units
        { get; set; }

        /// <summary>
        /// Init runs first so metadata such as ItemNumber and Scale get defaults before the
        /// specific values are written. A null samplesY throws when its Length is read. Duration is
        /// nSamples divided by the rate in floating point, e.g. 5000 samples at 1000 Hz give 5.0
        /// seconds; a rate of zero yields infinity, or NaN for an empty array.
        /// </summary>
        public SamplesContainer(string name, string description, DateTime creationDate, ushort[] samplesY,
            int sampleRateInHz, bool isSynthetic)
       
        {
            Init();

            Name = name;
            Description = description;

            int nSamples = samplesY.Length;

            // Allocating here makes the lengths match, so samplecopy fills this fresh array and
            // the container keeps its own copy rather than the caller's array.
            SamplesUInt16 = new ushort[nSamples];
            samplecopy(samplesY, ref _samplesUInt16);

            _NSamples = nSamples;
            Description = description;

            CreationTime = creationDate;

            SampleRateInHz = sampleRateInHz;

            SampleType = SampleDataType.UINT16;

            DurationInSeconds = (double)nSamples / (double)sampleRateInHz;

            SampleDBID = CommonConstants.NotInDB;

            GUID = Guid.NewGuid();

            IsSyntheticSample = isSynthetic;

            LazyLoaderFunctionDel = DoNothingLazyLoader;

        }


        public SamplesContainer(string name, string sourceOrShortDescription, DateTime creationDate, ushort[] samplesY,
            int sampleRateInHz, bool isSynthetic, double scale, double offset, string units)
        {
            Init();

            Name = name;
            int nSamples = samplesY.Length;

            SamplesUInt16 = new ushort[nSamples];
            samplecopy(samplesY, ref _samplesUInt16);

            _NSamples = nSamples;
            Description = sourceOrShortDescription;

            CreationTime = creationDate;

            SampleRateInHz = sampleRateInHz;

            SampleType = SampleDataType.UINT16;

            DurationInSeconds = (double)nSamples / (double)sampleRateInHz;

            SampleDBID = CommonConstants.NotInDB;

            GUID = Guid.NewGuid();

            IsSyntheticSample = isSynthetic;

            LazyLoaderFunctionDel = DoNothingLazyLoader;

            Scale = scale;
            Offset = offset;
            // A null units argument falls back to "DAQ Counts".
            Units = units == null ? "DAQ Counts" : units;

        }

        /// <summary>
        /// Double-valued signals are always flagged synthetic, with unit scale, zero offset and
        /// "dBuA" units, and YMax is taken from the copied data.
        /// </summary>
        public SamplesContainer(string name, string sourceOrShortDescription, DateTime creationDate, double[] samplesY,
            int sampleRateInHz, bool isLog)
        {
            Init();

            Name = name;

            int nSamples = samplesY.Length;

            SamplesDouble = new double[nSamples];

            samplecopy(samplesY, ref _samplesDouble);

            DurationInSeconds = (double)nSamples / (double)sampleRateInHz;
            YMax = GetMax(_samplesDouble);
            _NSamples = nSamples;
            Description = sourceOrShortDescription;

            CreationTime = creationDate;

            SampleRateInHz = sampleRateInHz;

            SampleType = SampleDataType.YDOUBLE;

            DurationInSeconds = (double)nSamples / (double)sampleRateInHz;

            SampleDBID = CommonConstants.NotInDB;

            GUID = Guid.NewGuid();

            IsSyntheticSample = true;

            LazyLoaderFunctionDel = DoNothingLazyLoader;

            Scale = 1;
            Offset = 0;
            Units = "dBuA";


        }


        /// <summary>
        /// Computes from NSamples and SampleRateInHz on each call, so it can differ from the stored
        /// DurationInSeconds if either is changed after construction.
        /// </summary>
        public double GetDurationInSeconds()
        {
            return  (double)NSamples / (double)SampleRateInHz;

        }


        /// <summary>
        /// The running maximum starts at 0, so an empty array, or one holding only negative values
        /// such as {-3, -1}, returns 0.
        /// </summary>
        static double GetMax(double[] samples)
        {
            double maxSample = 0;

            int sampleCount = samples.Length;

            for (int k = 0; k < sampleCount; k++)
            {
                if (samples[k] > maxSample)
                {
                    maxSample = samples[k];
                }
            }

            return maxSample;
        }

        /// <summary>
        /// Leaves every member at its default, including a null LazyLoaderFunctionDel, which
        /// callers must assign before LazyLoadData runs on missing data.
        /// </summary>
        public SamplesContainer()
        {
        }

        /* ISamplesContainer Definitions */

        public string Name
        { get; set; }

        public string Description
        { get; set; }

        public DateTime CreationTime
        { get; set; }


        public int SampleRateInHz
        { get; set; }


        public int NSamples
        {
            get { return  _NSamples; }
            set { _NSamples = value; }
        }

        public uint SampleType
        { get; set; }

        public ushort[] SamplesUInt16
        {
            get
            { return _samplesUInt16; }
            set
            { _samplesUInt16 = value; }
        }

        public double[] SamplesDouble
        {
            get
            {
                return _samplesDouble;
            }
            set
            {
                _samplesDouble = value;
            }
        }



        public double DurationInSeconds
        {
            get
            {
                return _durationInSeconds;
            }
            set
            {
                _durationInSeconds = value;
            }
        }


        public double YMax
        {
            get
            {
                return _yMax;
            }
            set
            {
                _yMax = value;
            }
        }


        public Guid GUID
        {
            get { return _GUID; }
            set { _GUID = value; }
        }


        /// <summary>
        /// Resets metadata only; the arrays, GUID, SampleDBID, Units and the loader delegate keep
        /// their values. CreationTime becomes the current time until a constructor overwrites it.
        /// </summary>
        public void Init()
        {
            Description = "";
            CreationTime = DateTime.Now;
            SampleRateInHz = 0;
            _NSamples = 0;
            SampleType = SampleDataType.UINT16;
            YMax = 0;
            ItemNumber = "";
            SerialNumber = "";
            WeldmentNumber = "";
            Provenance = "";
            IsSyntheticSample = false;
            Offset = 0.0;
            Scale = 1.0;

        }

       
        // Does Sample contain data or not, if not need LazyLoad to get it
        public bool IsMissingData()
        {
            // Any SampleType other than UINT16 or YDOUBLE counts as missing.
            bool missing = true;

            if (SampleType == SampleDataType.UINT16)
            {
                if (SamplesUInt16 != null)
                    missing = false;
               
            }

            else if (SampleType == SampleDataType.YDOUBLE)
            {
                if (SamplesDouble != null)
                    missing = false;

            }
            else
                missing = true;

            return missing;

        }

        /// <summary>
        /// The result is whether data was missing before the loader ran, so true means this call
        /// tried to load and the caller is responsible for unloading. The delegate's own return
        /// value is ignored.
        /// </summary>
        public bool LazyLoadData()
        {
            bool status = IsMissingData();
            if (IsMissingData())
                LazyLoaderFunctionDel(this);

            return status;
        }

        /// <summary>
        /// Only the array selected by SampleType is cleared; the other array, if set, stays
        /// referenced.
        /// </summary>
        public void UnloadData()
        {
            if (IsMissingData())
                return; // Nothing to do

            if (SampleType == SampleDataType.UINT16)
            {
                if (SamplesUInt16 != null)
                {
                    SamplesUInt16 = null;

                }
            }

            else if (SampleType == SampleDataType.YDOUBLE)
            {
                if (SamplesDouble != null)
                    SamplesDouble = null;
            }

        }

        /// <summary>
        /// Unloading only when LazyLoadData reported a load keeps data that was already in memory.
        /// If xform throws, the unload step is not reached. The method always returns true.
        /// </summary>
        public bool ProcessSample(Action<ISamplesContainer> xform)
        {
            bool madeDataResident = LazyLoadData();

            xform(this);

            if (madeDataResident)
                UnloadData();

            return true;

        }

        /// <summary>
        /// Default loader set by the constructors; it loads nothing, so data missing under it stays
        /// missing.
        /// </summary>
        private bool DoNothingLazyLoader(ISamplesContainer sample)
        {
            return true;
        }

        /// <summary>
        /// A length mismatch replaces dst with a new array through the ref parameter; the loop then
        /// walks dst's length, which now equals src's.
        /// </summary>
        private void samplecopy<T>(T[] src, ref T[] dst)
        {
            if (src.Length != dst.Length) // Dst not initialized
            {
                dst = new T[src.Length];
               
            }

            for (int k=0; k < dst.Length; k++)
            {
                dst[k] = src[k];
            }
            
        }

    }
}
