/*
 * Contract for operations that return their outcome as an array of booleans.
 */
using System;

namespace Operations.Model
{
    public interface IBooleanResultProvider
    {
        Boolean[] GetResult();
    }
}
