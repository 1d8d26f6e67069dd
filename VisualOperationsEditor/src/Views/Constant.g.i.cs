#pragma warning disable 1591

namespace VisualOperationsEditor.Views {
    
    
    /// <summary>
    /// Constant
    /// </summary>
    public class Constant : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 12 "..\..\..\..\..\View\Views\Constant.xaml"
        internal System.Windows.Controls.TextBlock output1;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public Constant() {
            this.InitializeComponent();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/VisualOperationsEditor;component/views/constant.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\View\Views\Constant.xaml"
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
            }
            this._contentLoaded = true;
        }
    }
}
