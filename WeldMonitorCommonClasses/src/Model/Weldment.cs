using System;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// A weld on an item (Weldment table).
    /// </summary>
    public class Weldment
    {
        public Guid DbGuid { get; set; }
        public Guid ItemGuid { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime CreatedWhen { get; set; }

        /// <summary>
        /// Like Item.Copy, the copy gets Guid.Empty.
        /// </summary>
        public Weldment Copy()
        {
            return new Weldment { ItemGuid = ItemGuid, Id = Id, Description = Description, CreatedWhen = CreatedWhen };
        }
    }
}
