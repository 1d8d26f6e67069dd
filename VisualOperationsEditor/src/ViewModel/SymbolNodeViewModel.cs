/*
 * Diagram node view model that carries a symbol identifier, its diagram view, and two bindable
 * strings. The Title and OutputLabel setters store the value and then raise OnPropertyChanged with
 * the property name, so bound views refresh.
 */
using Syncfusion.UI.Xaml.Diagram;
using System;
using VisualOperationsEditor.Model;

namespace VisualOperationsEditor.ViewModel
{
    public class SymbolNodeViewModel : NodeViewModel
    {
        #region Private data
        /// <summary>
        /// Starts as an empty string rather than null, so bindings show blank text until a title is
        /// assigned.
        /// </summary>
        private string title = "";
        private string outputLabel = "";
        #endregion

        #region properties
        public Guid SymbolGuid { get; set; }
        public DiagramView DiagramView { get; set; }
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }
        public string OutputLabel
        {
            get
            {
                return this.outputLabel;
            }
            set
            {
                this.outputLabel = value;
                this.OnPropertyChanged("OutputLabel");
            }
        }
        #endregion
    }
}
