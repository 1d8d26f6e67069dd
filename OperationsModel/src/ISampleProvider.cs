/*
 * Contract for operations that return a list of Samplev1 samples.
 */
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    interface ISampleProvider
    {
        List<Samplev1> GetSamples();
    }

}
