/*
 * Contract for operations that return scalar values for a named port.
 */
using System.Collections.Generic;

namespace Operations.Model
{
    public interface IScalarProvider
    {
        List<double> GetResult(string portName);
    }
}
