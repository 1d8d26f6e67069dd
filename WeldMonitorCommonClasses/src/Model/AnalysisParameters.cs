/*
 * Holds one set of analysis settings, with their selectors and reference limit parameters, and
 * saves itself through a new DataAccessor on each call. Save sends the object as an update, and
 * SaveNew sends it as a new record. Both methods report an exception by showing its message in a
 * WPF message box and returning false, so they belong on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorCommonClasses.Model
{
    public class AnalysisParameters
    {
        #region Attributes

        public Guid DbGuid { get; set; }

        public string Id { get; set; }

        public string Description { get; set; }

        public DateTime CreatedWhen { get; set; }

        public string Version { get; set; }

        public float AllFilterFrequency { get; set; }

        public FilterType FilterType { get; set; }

        /// <summary>
        /// None of the collection properties are initialized here, so each one stays null until a
        /// caller assigns it.
        /// </summary>
        public List<Samplev1> Samples { get; set; }

        public List<DataChannel> DataChannels { get; set; }

        public List<ChannelFilter> ChannelFilters { get; set; }

        public ObservableCollection<DataSetSelector> DataSetSelectors { get; set; }

        public ObservableCollection<ChannelSelector> ChannelSelectors { get; set; }

        public ObservableCollection<SampleSelector> SampleSelectors { get; set; }
        public List<ReferenceLimitParameters> AnalysisReferenceLimitParameters { get; set; }

        #endregion Attributes

        #region Methods
        /// <summary>
        /// Returns true whenever UpdateAnalysisParameters completes without throwing.
        /// </summary>
        public Boolean Save()
        {
            bool resultsSucess = false;
            try
            {
                DataAccessor dao = new DataAccessor();
                dao.UpdateAnalysisParameters(this);
                resultsSucess = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return resultsSucess;
        }

        /// <summary>
        /// Unlike Save, the result comes from SaveAnalysisParameters itself, so a false return
        /// there is passed on without any message box.
        /// </summary>
        public Boolean SaveNew()
        {
            bool resultsSucess = false;
            try
            {
                DataAccessor dao = new DataAccessor();
                resultsSucess = dao.SaveAnalysisParameters(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return resultsSucess;
        }

        #endregion
    }
}
