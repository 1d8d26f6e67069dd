#pragma warning disable 1591

namespace XamlGeneratedNamespace {
    
    
    #line 1 "..\..\..\..\..\View\Views\ThreeDDataSetOptions.xaml"
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class GeneratedInternalTypeHelper : global::System.Windows.Markup.InternalTypeHelper {
        
        /// <summary>
        /// CreateInstance
        /// </summary>
        protected override object CreateInstance(global::System.Type type, global::System.Globalization.CultureInfo culture){
            return global::System.Activator.CreateInstance(type, ((global::System.Reflection.BindingFlags.CreateInstance | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic) 
                        | global::System.Reflection.BindingFlags.CreateInstance), null, null, culture);
        }
        
        /// <summary>
        /// GetPropertyValue
        /// </summary>
        protected override object GetPropertyValue(global::System.Reflection.PropertyInfo propertyInfo, object target, global::System.Globalization.CultureInfo culture){
            return propertyInfo.GetValue(target, global::System.Reflection.BindingFlags.Default, null, null, culture);
        }
        
        /// <summary>
        /// SetPropertyValue
        /// </summary>
        protected override void SetPropertyValue(global::System.Reflection.PropertyInfo propertyInfo, object target, object value, global::System.Globalization.CultureInfo culture) {
            propertyInfo.SetValue(target, value, global::System.Reflection.BindingFlags.Default, null, null, culture);
        }
        
        /// <summary>
        /// CreateDelegate
        /// </summary>
        protected override global::System.Delegate CreateDelegate(global::System.Type delegateType, object target, string handler) {
            return ((global::System.Delegate)(target.GetType().InvokeMember("_CreateDelegate", (global::System.Reflection.BindingFlags.InvokeMethod | 
                            (global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance)), 
                            null, target, new object[] {
                            delegateType, 
                            handler}, null)));
        }
        
        /// <summary>
        /// AddEventHandler
        /// </summary>
        protected override void AddEventHandler(global::System.Reflection.EventInfo eventInfo, object target, global::System.Delegate handler) {
            eventInfo.AddEventHandler(target, handler);
        }
    }
}

namespace VisualOperationsEditor.Views {
    
    
    /// <summary>
    /// ThreeDDataSetOptions
    /// </summary>
    public class ThreeDDataSetOptions : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public ThreeDDataSetOptions() {
            this.InitializeComponent();
            ((VisualOperationsEditor.ViewModel.ThreeDDataSetOptionsViewModel)(this.DataContext)).CloseWindow += new System.EventHandler(this.CloseView);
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
            global::System.Uri resourceLocater = new global::System.Uri("/VisualOperationsEditor;component/views/threeddatasetoptions.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\View\Views\ThreeDDataSetOptions.xaml"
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
