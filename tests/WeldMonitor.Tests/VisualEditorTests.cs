using System.Collections.Generic;
using Operations.Model;
using VisualOperationsEditor.ViewModel;
using Xunit;

namespace WeldMonitor.Tests
{
    public class VisualEditorTests
    {
        // A block's settings go into the saved diagram through its view model's SaveParameters;
        // the operation reads them at run time and the editor loads them back. A new Set I/O Pin
        // block offers GPO, which makes the operation drive the GPO bit.
        [Fact]
        public void BlockParametersReachTheOperationAndLoadBack()
        {
            Dictionary<string, string> parameters = new SetIoPinViewModel().SaveParameters();

            SetIoPin operation = new SetIoPin();
            operation.LoadParameters(parameters);
            Assert.Equal(4, operation.IoPin);

            SetIoPinViewModel loaded = new SetIoPinViewModel { SelectedPin = "" };
            loaded.LoadParameters(parameters);
            Assert.Equal("GPO", loaded.SelectedPin);
        }
    }
}
