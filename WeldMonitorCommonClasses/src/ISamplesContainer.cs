namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// One channel of samples with what a reader needs to turn them into values over time.
    /// </summary>
    public interface ISamplesContainer
    {
        string Name { get; set; }
        int SampleRateInHz { get; set; }
        int NSamples { get; set; }
        uint SampleType { get; set; }
        ushort[] SamplesUInt16 { get; set; }
        double[] SamplesDouble { get; set; }
        double Scale { get; set; }
        double Offset { get; set; }
    }
}
