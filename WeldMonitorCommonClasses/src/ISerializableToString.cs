namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// An object that can be stored as one line of text and read back from it.
    /// </summary>
    public interface ISerializableToString
    {
        string SerializeToString();
        void DeSerializeFromString(string text);
    }
}
