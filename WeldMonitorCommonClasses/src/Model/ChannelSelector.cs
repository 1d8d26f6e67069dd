using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// A channel with a check box in the data selector; a row of the ChannelSelector table.
    /// </summary>
    public class ChannelSelector : IDisposable
    {
        public delegate void Changed(bool selected, Channelv2 channel);

        public Changed OnSelectedChanged { get; set; }

        private bool selected = false;
        public bool Selected
        {
            get { return selected; }
            // Like SampleSelector: every assignment calls OnSelectedChanged with the channel.
            set
            {
                selected = value;
                OnSelectedChanged?.Invoke(selected, SelectorChannel);
            }
        }

        public Channelv2 SelectorChannel { get; set; }

        /// <summary>
        /// The copy shares the channel and has no OnSelectedChanged subscriber.
        /// </summary>
        public ChannelSelector Copy()
        {
            return new ChannelSelector { Selected = Selected, SelectorChannel = SelectorChannel };
        }

        public void Dispose()
        {
            OnSelectedChanged = null;
        }
    }
}
