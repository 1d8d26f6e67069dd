/*
 * Declares the setup call that wires a node from the full node list.
 */
using System.Collections.Generic;

namespace Operations.Model
{
    internal interface IFunction
    {
        void FunctionSetup(Function f2, List<Function> fList);
    }
}
