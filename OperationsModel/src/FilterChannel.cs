/*
 * Filters every vector from one or more upstream providers with a shared bandwidth. LoadParameters
 * sets BandWidth, and SetInputs collects the providers wired to input slot 0. DoAction copies each
 * input vector and passes the input and copy arrays to Filter.FilterBiDir, which writes the
 * filtered result into the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class FilterChannel : Operation, IReceiver, IDataVectorProvider, IFunction
    {
        private List<ChannelDatav1> ChannelData1 = new List<ChannelDatav1>();
        private readonly List<ChannelDatav1> ChannelData = new List<ChannelDatav1>();
        private List<IDataVectorProvider> dVP;
        private List<DataVector> filteredDataVectors;
        private List<DataVector> inputDataVectors;

        public double BandWidth { get; set; } = 100000;
        public IDataVectorProvider IDVP { get; set; }

        public override void DoAction()
        {
            try
            {
                inputDataVectors = new List<DataVector>();
                filteredDataVectors = new List<DataVector>();

                // Inputs and copies are appended in the same order, so index i1 in both lists
                // refers to the same vector.
                foreach (var ip in dVP)
                {
                    inputDataVectors.AddRange(ip.GetDataVectors());

                    foreach (var dv in ip.GetDataVectors())
                    {
                        var dvf = dv.Copy();
                        filteredDataVectors.Add(dvf);
                    }
                }

                var f1 = new Filter();
                // One Filter instance is shared by all the parallel iterations, each of which
                // works on its own pair of arrays.
                Parallel.For(0, filteredDataVectors.Count, i1 =>
                {
                    var fDR = Convert.ToInt32(inputDataVectors[i1].DataRateHz);

                    f1.FilterBiDir(inputDataVectors[i1].Data, filteredDataVectors[i1].Data, BandWidth, fDR);
                });
            }
            catch (Exception e)
            {
                // If SetInputs never ran or returned early, dVP is null and the loop throws. The
                // exception ends up here and leaves filteredDataVectors empty.
                logger.Error(e);
                ProcessMessage(@"Error from " + GetType().Name + ".  Error filtering waveform data.");
            }
        }

        public List<DataVector> GetDataVectors()
        {
            if (!HasRun)
            {
                Action().Wait();
            }
            return filteredDataVectors;
        }

        public override void SetInputs(Function f2, List<Function> fList)
        {
            if (f2.Inputs.Count <= 0)
            {
                ProcessMessage(@"Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }

            dVP = new List<IDataVectorProvider>();
            // Only inputs whose slot id is 0 are used, and each of them contributes all of its
            // vectors.
            for (var i = 0; i < f2.InputFunctionId.Count; i++)
            {
                if (f2.InputFunctionId[i] == 0)
                {
                    dVP.Add(fList.Where(x => x.FGuid == f2.Inputs[i].FGuid).First().Rec as IDataVectorProvider);
                }
            }

        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (parameters.ContainsKey("Bandwidth"))
            {
                BandWidth = Convert.ToDouble(parameters["Bandwidth"]);
            }
            else
            {
                ProcessMessage(@"Error from " + GetType().Name + @".  Parameter ""Bandwidth"" does not exist.");
            }
        }
    }
}
