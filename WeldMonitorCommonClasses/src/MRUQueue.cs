/*
 * Keeps a most-recently-used list of strings, newest at index 0, capped at MaxSize entries (8 by
 * default) when items are pushed. It loads from and writes back to a StringCollection, so the
 * order survives a round trip through one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace WeldMonitorCommonClasses
{
    public class MRUQueue : ObservableCollection<string>
    {

        private int _maxSize = 8;

        public event PropertyChangedEventHandler PropertyChanged;

        public MRUQueue() : base()
        {
        }

        /// <summary>
        /// Items are added in the list's order with no trimming, so a list longer than MaxSize is
        /// kept whole; a null list leaves the queue empty.
        /// </summary>
        public MRUQueue(StringCollection list) : base()
        {
            if (list != null)
                foreach (string s in list)
                    Add(s);
        }

        public int MaxSize
        {
            get { return _maxSize; }
            set
            {
                _maxSize = value;
                NotifyPropertyChanged("MaxSize");
            }
        }

        public void Push(string item)
        {
            Insert(0, item);
            // With MaxSize 8 and 8 items held, the insert makes 9; i=8 is below 9 so the last item
            // is removed, then i=9 is not below 8 and the loop stops.
            for (int i = _maxSize; i < Count; ++i)
                RemoveAt(Count - 1);
        }

        public void PushNoDuplicate(string item)
        {
            // An equal string already present is moved to the front rather than added twice;
            // IndexOf finds only the first match.
            int index = IndexOf(item);
            if (index != -1)
                RemoveAt(index);
            Insert(0, item);
            for (int i = _maxSize; i < Count; ++i)
                RemoveAt(Count - 1);
        }

        public StringCollection ToSpecializedStringCollection()
        {
            StringCollection collection = new StringCollection();
            foreach (string s in this)
                collection.Add(s);
            return collection;
        }

        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }

}
