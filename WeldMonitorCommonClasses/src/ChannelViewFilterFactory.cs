/*
 * Turns a set of simultaneous samples into one selection list per distinct channel name. Each list
 * names every distinct channel but flags only its own channel as selected, and binding lists let a
 * view observe them.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace WeldMonitorCommonClasses
{
   public class ChannelViewFilterFactory
    {
        public static BindingList<BindingList<TextPairWithSelectedFlag>> CreateOneViewPerChannel(SimultaneousSamplesSet samplesSet)
        {
            var channelNames = samplesSet.ChannelNames;

            var masterList = new BindingList<BindingList<TextPairWithSelectedFlag>>();

            var numChan = samplesSet.ListOfSamples.Count;

            var channelNamesList=new List<string>();
            // Duplicate sample names collapse to their first occurrence in order; names A, B, A
            // give A, B, and no samples give an empty result.
            for(int k=0;k<numChan;k++)
            {
                var chanName = samplesSet.ListOfSamples[k].Name;
                if (!channelNamesList.Contains(chanName))
                    channelNamesList.Add(chanName);
            }

            numChan = channelNamesList.Count;

            for (int k = 0; k < numChan; k++)
            {
                var list = new BindingList<TextPairWithSelectedFlag>();

                for (int j = 0; j < numChan; j++)
                {
                    var str = channelNamesList[j];
                    var pair = new TextPairWithSelectedFlag(str);
                    // Row k selects only channel k, so A, B yields [A*, B] and [A, B*].
                    pair.IsSelected = (k == j) ? true : false;
                    list.Add(pair);
                }

                if (list.Count > 0)
                    masterList.Add(list);
            }

            return masterList;
        }
    }
}
