#pragma warning disable 1591

namespace VisualOperationsEditor.Views {
    
    
    /// <summary>
    /// ThreeDDataSet
    /// </summary>
    public class ThreeDDataSet : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public ThreeDDataSet() {
            this.InitializeComponent();
            (this.DataContext as VisualOperationsEditor.ViewModel.ThreeDDataSetViewModel).GetControlLocation = new VisualOperationsEditor.ViewModel.ThreeDDataSetViewModel.GetPoint(this.GetLocation); ;
        }
        
        public System.Windows.Point GetLocation()
        {
            System.Windows.Point point = this.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.PresentationSource source = System.Windows.PresentationSource.FromVisual(this);
            System.Windows.Point point1 = source.CompositionTarget.TransformFromDevice.Transform(point);
            point1.Y = point1.Y + this.ActualHeight;
            return point1;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/VisualOperationsEditor;component/views/threeddataset.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\View\Views\ThreeDDataSet.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
