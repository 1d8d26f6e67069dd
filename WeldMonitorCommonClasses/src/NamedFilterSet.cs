/*
 * Holds a named set of filter lists, each list made of text pairs, and converts it to and from one
 * line of text of the form name:pair,pair/pair,pair. The static parse and format methods do the
 * work, and the instance methods and ToString wrap them. CompareTo orders sets by comparing their
 * formatted text. Setting either property raises PropertyChanged for binding.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace WeldMonitorCommonClasses
{
    public class NamedFilterSet : IComparable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private static readonly char[] listOfPairListSeparator = new char[] { '/' };
        private static readonly char[] nameSeparator = new char[] { ':' };
        private static readonly char[] pairListSeparator = new char[] { ',' };

        private string _filterName = "";
        private BindingList<BindingList<TextPairWithSelectedFlag>> _listOfFilters = new BindingList<BindingList<TextPairWithSelectedFlag>>();

        public NamedFilterSet(string filterName, BindingList<BindingList<TextPairWithSelectedFlag>> filterSet)
        {
            _filterName = filterName;
            _listOfFilters = filterSet;
        }

        public string FilterName
        {
            get { return _filterName; }
            set
            {
                _filterName = value;
                OnPropertyChanged("FilterName");
            }
        }

        public BindingList<BindingList<TextPairWithSelectedFlag>> ListOfFilters
        {
            get { return _listOfFilters; }
            set
            {
                _listOfFilters = value;
                OnPropertyChanged("ListOfFilters");
            }
        }

        public static NamedFilterSet DeSerializeFromStringStatic(string text)
        {
            BindingList<BindingList<TextPairWithSelectedFlag>> newListOfFilters = new BindingList<BindingList<TextPairWithSelectedFlag>>();
            NamedFilterSet newFilter = new NamedFilterSet("temp", newListOfFilters);
            // Only the first two ':' pieces are used, so anything after a second ':' is dropped.
            // With no ':' at all, the result keeps the name "temp" and has no lists.
            string[] tokens = text.Split(nameSeparator);
            if (tokens.Count() < 2)
                return newFilter;

            newFilter.FilterName = tokens[0];
            // Example: "Spot:a,b/c" gives the name Spot and two lists, [a,b] and [c]. "Spot:"
            // gives one list holding a single pair built from the empty string.
            string[] pairLists = tokens[1].Split(listOfPairListSeparator);
            int pairListCount = pairLists.Count();

            for (int i = 0; i < pairListCount; ++i)
            {
                BindingList<TextPairWithSelectedFlag> list = new BindingList<TextPairWithSelectedFlag>();
                string[] tpair = pairLists[i].Split(pairListSeparator);
                int tpairCount = tpair.Count();
                for (int j = 0; j < tpairCount; ++j)
                {
                    TextPairWithSelectedFlag tp = new TextPairWithSelectedFlag(tpair[j]);
                    list.Add(tp);
                }
                newListOfFilters.Add(list);
            }
            newFilter.ListOfFilters = newListOfFilters;
            return newFilter;
        }

        public static string SerializeToStringStatic(NamedFilterSet filterSet)
        {
            // Writes the name and ':', then each list's pair Text joined by ',', with '/' between
            // lists. A set named Spot with lists [a,b] and [c] becomes "Spot:a,b/c"; a set with no
            // lists becomes "Spot:".
            string result = filterSet.FilterName + nameSeparator[0];
            foreach (var pllist in filterSet.ListOfFilters)
            {
                foreach (var tpair in pllist)
                {
                    result += tpair.Text;
                    if (tpair != pllist.Last())
                        result += pairListSeparator[0];
                }
                if (pllist != filterSet.ListOfFilters.Last())
                    result += listOfPairListSeparator[0];
            }
            return result;
        }

        public int CompareTo(object obj)
        {
            // An argument that is not a NamedFilterSet makes the cast throw, and a null argument
            // fails in the formatter when FilterName is read.
            NamedFilterSet objFS = (NamedFilterSet)obj;
            string text1 = NamedFilterSet.SerializeToStringStatic(objFS);
            return NamedFilterSet.SerializeToStringStatic(this).CompareTo(text1);
        }

        public void DeSerializeFromString(string text)
        {
            NamedFilterSet nfs = DeSerializeFromStringStatic(text);
            // Assigning through the properties raises PropertyChanged for FilterName and then
            // ListOfFilters, so bound listeners see both changes.
            FilterName = nfs.FilterName;
            ListOfFilters = nfs.ListOfFilters;
        }

        public string SerializeToString()
        {
            return NamedFilterSet.SerializeToStringStatic(this);
        }

        public override string ToString()
        {
            return this.SerializeToString();
        }

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
