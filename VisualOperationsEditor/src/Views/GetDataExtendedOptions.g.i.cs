#pragma warning disable 1591

namespace VisualOperationsEditor.Views {
    
    
    /// <summary>
    /// GetDataExtendedOptions
    /// </summary>
    public class GetDataExtendedOptions : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        #line 8 "..\..\..\..\..\View\Views\GetDataExtendedOptions.xaml"
        internal System.Windows.Controls.ListView LV;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public GetDataExtendedOptions() {
            this.InitializeComponent();
            ((VisualOperationsEditor.ViewModel.GetDataExtendedOptionsViewModel)(this.DataContext)).CloseWindow += new System.EventHandler(this.CloseView);
        }
        
        private void CloseView(object sender, System.EventArgs e) {
            this.Close();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/VisualOperationsEditor;component/views/getdataextendedoptions.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\View\Views\GetDataExtendedOptions.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.LV = ((System.Windows.Controls.ListView)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
