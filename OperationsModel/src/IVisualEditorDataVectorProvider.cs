/*
 * Contract for operations that supply data vectors to the visual editor.
 */
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public interface IVisualEditorDataVectorProvider
    {
        List<DataVector> GetDataVectorsForVisualEditor();
    }
}
