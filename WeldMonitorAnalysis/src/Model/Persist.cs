using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using NLog;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorAnalysis.Model
{
    /// <summary>
    /// Snapshot of analysis session settings. Clone() and Equals(Persist) walk every collection, so
    /// all five must be non-null, and Equals needs a non-null argument. After Dispose() the channel
    /// and sample selector lists are null, so both methods throw on a disposed instance.
    /// </summary>
    public class Persist : IDisposable
    {
        #region Properties

        public string Version { get; set; }

        public ObservableCollection<DataSetSelector> AllDataSetSelectors  { get; set; }

        public ObservableCollection<ChannelSelector> AllChannelSelectors { get; set; }

        public ObservableCollection<SampleSelector> AllSampleSelectors { get; set; }

        public double AllFilterFrequency { get; set; }

        public List<double> ChannelFilterFrequency { get; set; }

        public FilterType SelectedFilterType { get; set; }

        public List<ReferenceLimitParameters> RefLimitsParams { get; set; }

        #endregion Properties

        /// <summary>
        /// Create a copy of this Model
        /// </summary>
        /// <returns>new object</returns>
        public Persist Clone()
        {
            var copy = new Persist();
            copy.Version = this.Version;

            // Each selector is duplicated through its Copy(), so adding to or removing from the
            // copy's lists does not touch this snapshot's lists.
            copy.AllChannelSelectors = new ObservableCollection<ChannelSelector>();
            foreach (var v in this.AllChannelSelectors)
            {
                copy.AllChannelSelectors.Add(v.Copy());
            }

            copy.AllSampleSelectors = new ObservableCollection<SampleSelector>();
            foreach (var v in this.AllSampleSelectors)
            {
                copy.AllSampleSelectors.Add(v.Copy());
            }

            copy.AllFilterFrequency = this.AllFilterFrequency;
            // Doubles are value types, so adding them copies the values and the lists stay
            // independent.
            copy.ChannelFilterFrequency = new List<double>();
            foreach (var cff in this.ChannelFilterFrequency)
            {
                copy.ChannelFilterFrequency.Add(cff);
            }
            copy.SelectedFilterType = this.SelectedFilterType;

            copy.AllDataSetSelectors = new ObservableCollection<DataSetSelector>();
            foreach (var v in this.AllDataSetSelectors)
            {
                copy.AllDataSetSelectors.Add(v.Copy());
            }

            copy.RefLimitsParams = new List<ReferenceLimitParameters>();
            foreach (var v in this.RefLimitsParams)
            {
                copy.RefLimitsParams.Add(v.Copy());
            }

            return copy;
        }

        /// <summary>
        /// Persist object equals.
        /// </summary>
        /// <param name="p">Persist object to compare with.</param>
        /// <returns>flag of equal or not.</returns>
        public bool Equals(Persist p)
        {
            // If version is different, return false
            if (this.Version != p.Version)
            {
                return false;
            }

            // If AllChannletSelectors count is different, return false
            if (this.AllChannelSelectors.Count != p.AllChannelSelectors.Count)
            {
                return false;
            }

            // If any member is different, return false
            for (int i = 0; i < this.AllChannelSelectors.Count; i++)
            {
                // Elements are matched by index with the element type's != operator, so the same
                // selectors in a different order make the snapshots unequal.
                if (this.AllChannelSelectors[i] != p.AllChannelSelectors[i])
                {
                    return false;
                }
            }

            // If AllSampleSelectors count is different, return false
            if (this.AllSampleSelectors.Count != p.AllSampleSelectors.Count)
            {
                return false;
            }

            // If any member is different, return false
            for (int i = 0; i < this.AllSampleSelectors.Count; i++)
            {
                if (this.AllSampleSelectors[i] != p.AllSampleSelectors[i])
                {
                    return false;
                }
            }

            // If AllFilterFrequency is different, return false
            if (this.AllFilterFrequency != p.AllFilterFrequency)
            {
                // This is an exact double comparison. A NaN frequency makes this return false even
                // when a snapshot is compared with itself.
                return false;
            }

            // If ChannelFilterFrequency count is different, return false
            if (this.ChannelFilterFrequency.Count != p.ChannelFilterFrequency.Count)
            {
                return false;
            }

            // If any member is different, return false
            for (int i = 0; i < this.ChannelFilterFrequency.Count; i++)
            {
                if (this.ChannelFilterFrequency[i] != p.ChannelFilterFrequency[i])
                {
                    return false;
                }
            }

            // If SelectedFilterType is different, return false
            if (this.SelectedFilterType != p.SelectedFilterType)
            {
                return false;
            }

            // If AllDataSetSelectors count is different, return false
            if (this.AllDataSetSelectors.Count != p.AllDataSetSelectors.Count)
            {
                return false;
            }

            // If any member is different, return false
            for (int i = 0; i < this.AllDataSetSelectors.Count; i++)
            {
                if (this.AllDataSetSelectors[i] != p.AllDataSetSelectors[i])
                {
                    return false;
                }
            }

            // If RefLimitsParams member count is different, return false
            if (this.RefLimitsParams.Count != p.RefLimitsParams.Count)
            {
                return false;
            }

            // If any member is different, return false
            for (int i = 0; i < this.RefLimitsParams.Count; i++)
            {
                if (this.RefLimitsParams[i] != p.RefLimitsParams[i])
                {
                    return false;
                }
            }

            return true;
        }

        #region IDisposable Support

        /// <summary>
        /// To detect redundant calls  
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Dispose() calls Dispose(true)  
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.  
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // disposed is set only when disposing is true, so Dispose(false) does nothing and a
            // later Dispose() still releases the selectors.
            if (!disposed)
            {
                if (disposing)
                {
                    // Only channel and sample selectors are disposed here. Data set selectors and
                    // reference limit parameters are left as they are. Null entries are skipped,
                    // but a null list throws.
                    foreach (ChannelSelector csel in this.AllChannelSelectors)
                    {
                        if (csel != null) csel.Dispose();
                    }
                    // Setting the list to null after disposal keeps already disposed selectors
                    // from being handed out again.
                    this.AllChannelSelectors = null;

                    foreach (SampleSelector ssel in this.AllSampleSelectors)
                    {
                        if (ssel != null) ssel.Dispose();
                    }
                    this.AllSampleSelectors = null;

                    // Mark as disposed.  
                    disposed = true;
                }
            }
        }

        #endregion IDisposable
    }
}
