/*
 * Defines the contract for a data-acquisition device: test presence, connect, record, stop and
 * disconnect, with a timeout, an error message and a completion callback that takes the result and
 * returns a status code.
 */
using System;
using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses
{
    public interface IDataAcquistion
    {
        string ConnectionString { get; set; }
        int TimeoutInMS { get; set; }
        string ErrorMessage { get; }
        Func<DAQCallbackResult, DAQSTATUSCODES> CalledOnCompletion { get; set; }
        DAQSTATUSCODES TestForDAQDevicePresence();
        DAQSTATUSCODES Connect();
        bool Disconnect();
        DAQSTATUSCODES Record();
        void StopRecording();
    }
}
