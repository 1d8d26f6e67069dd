/*
 * Declares how symbol view models save and restore their parameters as string key/value pairs.
 */
using System.Collections.Generic;

namespace VisualOperationsEditor.ViewModel
{
    interface ISymbolViewModel
    {
        void LoadParameters(Dictionary<string, string> parameters);
        Dictionary<string, string> SaveParameters();

    }
}
