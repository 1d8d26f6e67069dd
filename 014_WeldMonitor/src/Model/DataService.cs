using System;
using WeldMonitorCommonClasses;

namespace WeldMonitor.Model
{
    /// <summary>
    /// One opened data set: the sample-set store (a DBModel database) or a single sample-set file.
    /// </summary>
    public class DataItem
    {
        public DataItem(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
        public DBModel DataSet { get; set; }
        public SimultaneousSamplesSet SampleSet { get; set; }
    }

    /// <summary>
    /// IDataService over the sample-set store: OpenDataSet connects to a data-set database,
    /// OpenDataSet1 reads one sample-set file, CreateNewDataSet makes an empty database.
    /// </summary>
    public class DataService : IDataService
    {
        private DataItem currentItem = new DataItem("");

        public void GetData(Action<DataItem, Exception> callback)
        {
            callback(currentItem, null);
        }

        public bool OpenDataSet(string pathname, Action<DataItem, Exception> callback, Action<int> startingEndingCallback)
        {
            startingEndingCallback(0);
            var dbModel = new DBModel(pathname);
            bool opened = dbModel.Connect();
            if (opened)
            {
                currentItem = new DataItem(pathname) { DataSet = dbModel };
                callback(currentItem, null);
            }
            else
            {
                dbModel.Dispose();
                callback(null, new Exception("Cannot open data set " + pathname));
            }
            startingEndingCallback(1);
            return opened;
        }

        public bool OpenDataSet1(string pathname, Action<DataItem, Exception> callback, Action<int> startingEndingCallback)
        {
            startingEndingCallback(0);
            SimultaneousSamplesSet samplesSet = null;
            bool opened = SimultaneousSampleSetIO.ReadSimultaneousSamplesSetFromFile(pathname, ref samplesSet);
            if (opened)
            {
                currentItem = new DataItem(pathname) { SampleSet = samplesSet };
                callback(currentItem, null);
            }
            else
            {
                callback(null, new Exception(SimultaneousSampleSetIO.ErrorMessage));
            }
            startingEndingCallback(1);
            return opened;
        }

        public bool CreateNewDataSet(string pathname)
        {
            return DBModel.CreateNewDB(pathname);
        }
    }
}
