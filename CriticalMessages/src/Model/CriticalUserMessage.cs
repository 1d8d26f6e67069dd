using System;

namespace CriticalMessages.Model
{
    /// <summary>
    /// AddDisplayMessage prefixes Message with a timestamp in place.
    /// </summary>
    public class CriticalUserMessage
    {
        public string Message { get; set; } = "";
        public Guid Guid { get; set; } = new Guid();
        public CriticalUserMessage()
        {
        }
    }
}
