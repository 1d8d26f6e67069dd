/*
 * Defines the contract for a sample database: connecting and disconnecting by database name,
 * inserting sample sets and their sample containers, reading a container back by sample-set ID,
 * running queries, and counting stored sample sets and samples. Implementations also expose the
 * database path and whether the connection is initialized.
 */
using System;

namespace WeldMonitorCommonClasses
{
    public interface IDBModel
    {
        string DbPathName { get; set; }
        bool DbConnectionIsInitialized { get; set; }
        bool Connect(string databaseName);
        bool Disconnect(string databaseName);
        void InsertSampleSetData(string version, string name, int nChannels, string source, double maxValue, DateTime creationTime, string comment,
                                 uint analogDataType, string serialNumber, string weldmentNumber, NamedFilterSet viewFilter);
        void InsertSampleContainerData(SamplesContainer samplesContainer, int originalParent, int sampleSetID);
        ISamplesContainer GetSampleContainer(int sampleSetDBID);
        bool AddSampleSetToDB(SimultaneousSamplesSet sampleSet);
        IDBQueryResults Execute(IDBQuery query);
        int SampleSetCount();
        int SampleCount();
    }
}
