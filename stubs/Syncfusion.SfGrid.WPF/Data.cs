// Stand-in for Syncfusion's data view of a grid (Syncfusion.Data, Syncfusion.SfGrid.WPF package):
// the records the grid shows, in view order, over the WPF DataGrid's own items view.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.Data
{
    public class RecordEntry
    {
        public RecordEntry(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }
    }

    public class CollectionViewAdv
    {
        private readonly DataGrid grid;

        internal CollectionViewAdv(DataGrid grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The rows that pass the view's filter, in sort order; the new-row placeholder is left out.
        /// </summary>
        public List<RecordEntry> Records
        {
            get
            {
                List<RecordEntry> records = new List<RecordEntry>();
                foreach (object item in grid.Items)
                {
                    if (item != CollectionView.NewItemPlaceholder)
                    {
                        records.Add(new RecordEntry(item));
                    }
                }
                return records;
            }
        }

        /// <summary>
        /// Commits a pending edit (a view in an edit can't refresh) and rebuilds the rows from the
        /// data.
        /// </summary>
        public void Refresh()
        {
            grid.CommitEdit(DataGridEditingUnit.Row, true);
            grid.Items.Refresh();
        }
    }
}
