namespace DataAcquisitionLayer.Model
{
    // Use these static properties if it is not feasible to pass an instance of the DataAcquisitionLayer around.
    // All objects that implement the IDataAcquisitionLayer can use these static properties to find the active instance
    public static class DataAcquisitionLayerStatic
    {
        /// <summary>
        /// Holds whichever instance was assigned last. It is null until something assigns it.
        /// </summary>
        public static IDataAcquisitionLayer DataAcquisitionLayer { get; set; }
    }
}
