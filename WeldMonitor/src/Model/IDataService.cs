/*
 * Declares a data-access contract whose methods report a DataItem or an Exception through a
 * callback, and open or create datasets by pathname.
 */
using System;

namespace WeldMonitor.Model
{
    public interface IDataService
    {
        void GetData(Action<DataItem, Exception> callback);
        bool OpenDataSet(string pathname, Action<DataItem, Exception> callback, Action<int> startingEndingCallback);
        bool OpenDataSet1(string pathname, Action<DataItem, Exception> callback, Action<int> startingEndingCallback);
        bool CreateNewDataSet(string pathname);
    }
}
