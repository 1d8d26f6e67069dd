/*
 * Keeps the list of main-view tabs, each pairing a user control with its view model. Tabs are
 * removed in two steps: MarkTabDeleted flags an entry and RemoveDeletedTabs later drops every
 * flagged one. FindGraphContainer and AddGraphContainer look up or create the tab that hosts the
 * graphs.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Views;

namespace WeldMonitorCommonClasses.Model
{
    public class TabContents : INotifyPropertyChanged
    {
        public ObservableCollection<TabContentInfo> MainViewTabs { get; set; } = new ObservableCollection<TabContentInfo>();

        public void RemoveDeletedTabs()
        {
            // Walking from the end lets RemoveAt run without shifting the entries still to be
            // checked.
            for (int i = MainViewTabs.Count - 1; i >= 0; i--)
            {
                if (MainViewTabs[i].DeleteThis)
                {
                    MainViewTabs.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Finds the GraphContainerViewModel if one exists, returns null if not found
        /// </summary>
        /// <returns>Graph Container View Model (null if not found)</returns>
        public GraphContainerViewModel FindGraphContainer()
        {
            GraphContainerViewModel payload = null;

            // The first tab whose view model is a GraphContainerViewModel wins, so with several
            // such tabs the later ones are never returned.
            foreach (var tabContent in MainViewTabs)
            {
                if (tabContent.CurrentViewModel is GraphContainerViewModel)
                {
                    payload = tabContent.CurrentViewModel as GraphContainerViewModel;
                    break;
                }
            }

            return payload;
        }

        public GraphContainerViewModel AddGraphContainer()
        {
            // The view's DataContext is set to the returned view model, and an existing graph tab
            // is not looked for here.
            GraphContainerViewModel payload = new GraphContainerViewModel();
            GraphContainer gc = new GraphContainer();
            gc.DataContext = payload;

            MainViewTabs.Add(new TabContentInfo {CurrentUserControl = gc, CurrentViewModel = payload, TabName = "Graphs" });
            return payload;
        }

        public void MarkTabDeleted(TabContentInfo tabContentInfo)
        {
            for (int i = 0; i < MainViewTabs.Count; i++)
            {
                // Entries are matched with ==, and an instance not in the list changes nothing.
                if (MainViewTabs[i] == tabContentInfo)
                {
                    MainViewTabs[i].DeleteThis = true;
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
