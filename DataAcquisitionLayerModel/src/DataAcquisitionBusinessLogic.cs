/*
 * Owns one acquisition run on the host side. Start creates a fresh ring buffer and AutoResetEvent,
 * wires a DataParser to them and to this object's events, and runs the parser's loop on its own
 * thread. Producers fill RingBuffer and signal ResetEvent to wake the parser. Stop asks the loop
 * to end, wakes it so it can notice, waits for the thread and then raises DataAcquisitionStopped.
 * Parser events are re-raised unchanged, so subscribers see the parser as the sender.
 */
using System;
using System.Threading;

namespace DataAcquisitionLayer.Model
{
    internal class DataAcquisitionBusinessLogic
    {
        public event EventHandler DataAcquisitionStarted;
        private void OnDataAcquisitionStarted(object sender, EventArgs e)
        {
            DataAcquisitionStarted?.Invoke(sender, e);
        }

        public event EventHandler HeaderReceived;
        private void OnHeaderReceived(object sender, EventArgs e)
        {
            HeaderReceived?.Invoke(sender, e);
        }

        public event EventHandler DataReceived;
        private void OnDataReceived(object sender, EventArgs e)
        {
            DataReceived?.Invoke(sender, e);
        }

        public event EventHandler EndOfSample;
        private void OnEndOfSample(object sender, EventArgs e)
        {
            EndOfSample?.Invoke(sender, e);
        }

        public event EventHandler DataAcquisitionStopped;
        private void OnDataAcquisitionStopped(object sender, EventArgs e)
        {
            DataAcquisitionStopped?.Invoke(sender, e);
        }

        public event EventHandler DataAcquisitionErrorEvent;
        private void OnDataAcquisitionErrorEvent(object sender, EventArgs e)
        {
            DataAcquisitionErrorEvent?.Invoke(sender, e);
        }


        public RingBuffer RingBuffer { get; set; }
        public AutoResetEvent ResetEvent { get; set; }  // used by buffer and data parser to synchrononize data

        private DataParser dataParser;
        private Thread DataProcessingThread;

        public void Start()
        {
            // Each Start replaces the buffer and event, so anyone holding the previous instances
            // must take them again from these properties.
            RingBuffer = new RingBuffer();
            ResetEvent = new AutoResetEvent(false);

            dataParser = new DataParser();
            dataParser.DataAcquisitionStarted += OnDataAcquisitionStarted;
            dataParser.HeaderReceived += OnHeaderReceived;
            dataParser.DataReceived += OnDataReceived;
            dataParser.EndOfSample += OnEndOfSample;
            dataParser.RingBuffer = RingBuffer;
            dataParser.ResetEvent = ResetEvent;

            dataParser.DataProcessingError += OnDataAcquisitionErrorEvent;

            // The parser loop blocks on ResetEvent, so it does nothing until a producer or Stop
            // signals it.
            DataProcessingThread = new Thread(dataParser.DoProcessData);
            DataProcessingThread.Start();
        }

        public void Stop()
        {
            try
            {
                // The flag is set before the event is signalled. The woken loop runs one more
                // parse pass, then sees the flag at the top of its loop and exits. Without the Set
                // the Join below would block forever.
                if (dataParser != null) { dataParser.EndProcessDataThread = true; }
                if (dataParser != null) { dataParser.ResetEvent.Set(); }
                if (DataProcessingThread != null) { DataProcessingThread.Join(); }
                // Stopped is raised after the thread has finished, so no parser events follow it;
                // any exception on the way is swallowed and then no Stopped event is raised.
                DataAcquisitionStopped?.Invoke(this, EventArgs.Empty);
            }
            catch
            {

            }
        }
    }
}
