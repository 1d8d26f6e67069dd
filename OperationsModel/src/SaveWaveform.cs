/*
 * Writes every waveform from one upstream provider to the database under a single id. The id is
 * the WaveformId parameter, or, when ReadFromKvp is set, the value found under KvpKey in the
 * shared OperationParameters at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace Operations.Model
{
    class SaveWaveform : Operation, IDataVectorReader
    {
        public IWaveformProvider IDVP { get; set; }

        public bool SpecifyIdAtRuntime { get; set; } = true;
        public string WaveformId { get; set; } = "";
        public bool ReadFromKvp { get; set; } = false;
        public string KvpKey{ get; set; } = "";

        public Dictionary<string, string> OperationParameters { get; set; }

        public override void DoAction()
        {
            // write to database
            try
            {
                if(ReadFromKvp)
                {
                    if(OperationParameters.Keys.Contains(KvpKey))
                    {
                        // If the key is missing, the run still saves, using the WaveformId set by
                        // LoadParameters.
                        WaveformId = OperationParameters[KvpKey];
                    }
                    else
                    {
                        logger.Error("No operation parameter for Waveform ID");
                        ProcessMessage("No operation parameter found for Waveform ID");
                    }
                }
                // Pulls the upstream result, running that step first if it has not run.
                List<DataVector> lvdv = IDVP.GetWaveforms();
                DataAccessor da = new DataAccessor();
                foreach (var item in lvdv)
                {
                    // Every vector gets the same id, written onto the objects the provider
                    // returned, so those objects are changed in place.
                    item.Id = WaveformId;
                    da.AddWaveform(item);
                }
            }
            catch (Exception e)
            {
                // A failure stops the loop, and vectors already passed to AddWaveform are not
                // undone here.
                logger.Error(e);
            }
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            if (f2.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count);
                return;
            }
            Guid fGuid = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IDVP = fList.Where(x => x.OperationGuid == fGuid)
                    .First().Operation as IWaveformProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            bool specifyIdAtRuntime;
            // All four keys are required, and indexing throws if any one is missing; booleans that
            // do not parse become false.
            Boolean.TryParse(parameters["SpecifyIdAtRuntime"], out specifyIdAtRuntime);
            SpecifyIdAtRuntime = specifyIdAtRuntime;

            WaveformId = parameters["WaveformId"];

            bool readFromKvp;
            Boolean.TryParse(parameters["ReadFromKvp"], out readFromKvp);
            ReadFromKvp = readFromKvp;

            KvpKey = parameters["KvpKey"];
        }
    }
}
