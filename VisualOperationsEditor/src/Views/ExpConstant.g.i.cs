#pragma warning disable 1591

namespace VisualOperationsEditor.Views {
    
    
    /// <summary>
    /// ExpConstant
    /// </summary>
    public class ExpConstant : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 17 "..\..\..\..\..\View\Views\ExpConstant.xaml"
        internal System.Windows.Controls.TextBlock output1;
        
        #line default
        #line hidden
        
        
        #line 24 "..\..\..\..\..\View\Views\ExpConstant.xaml"
        internal System.Windows.Controls.TextBlock input1;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public ExpConstant() {
            this.InitializeComponent();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/VisualOperationsEditor;component/views/expconstant.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\View\Views\ExpConstant.xaml"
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
            this.output1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 2:
            this.input1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
