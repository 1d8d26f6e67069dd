#pragma warning disable 1591

namespace VisualOperationsEditor.Views {
    
    
    /// <summary>
    /// CalcViewType5
    /// </summary>
    public class CalcViewType5 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 12 "..\..\..\..\..\View\Views\CalcViewType5.xaml"
        internal System.Windows.Controls.TextBlock addoutput1;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public CalcViewType5() {
            this.InitializeComponent();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/VisualOperationsEditor;component/views/calcviewtype5.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\View\Views\CalcViewType5.xaml"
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
            this.addoutput1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
