/*
 * Sets an output signal from the first boolean result of an upstream operation. LoadParameters
 * maps the pin name "GPO" to GPO_BIT, and any other name leaves IoPin at 0, in which case DoAction
 * does nothing. SetSignal must be assigned from outside before DoAction runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Operations.Model
{
    public class SetIoPin : Operation
    {
        private const int GPO_BIT = 4;
        public int IoPin { get; set; } = 0;

        public delegate void IOOperation(bool onOff);

        public IOOperation SetSignal { get; set; }
        public IBooleanResultProvider IBRP { get; set; }


        public override void DoAction()
        {
            try
            {
                if (this.IoPin == GPO_BIT)
                {
                    // Only element 0 is used. An empty array or a null IBRP throws, and the
                    // exception is only logged.
                    bool[] results = IBRP.GetResult();
                    if (results[0])
                    {
                        SetSignal(true);
                    }
                    else
                    {
                        SetSignal(false);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            Guid fGuid2;
            // With no input on port 0, FirstOrDefault returns null and reading OperationGuid
            // throws.
            fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
            IBRP = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IBooleanResultProvider;
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            // The indexer throws KeyNotFoundException when "PinNumber" is absent.
            string io = parameters["PinNumber"];
            this.IoPin = 0;
            switch (io)
            {
                case "GPO":
                    this.IoPin = GPO_BIT;
                    break;
            }
        }
    }
}
