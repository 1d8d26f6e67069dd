/*
 * Groups a named set of reference limits with the analysis parameters, item, weldment and device
 * it belongs to, plus a per-channel ReferenceLimit list. The list loads lazily: the first read of
 * RefList without a prior set fetches it from storage by DbGuid. Any set marks the list loaded, so
 * no fetch follows. Copy duplicates the item, weldment and device through their own Copy methods,
 * but shares the analysis parameters and the individual ReferenceLimit objects.
 */
using System;
using System.Collections.Generic;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorCommonClasses.Model
{
    public class ReferenceLimits
    {
        public Guid DbGuid { get; set; } = Guid.Empty;
        public string Id { get; set; } = "";
        public string Description { get; set; } = "";
        public DateTime CreatedWhen { get; set; }

        public AnalysisParameters RefLimitsAnalysisParameters { get; set; } = new AnalysisParameters();
        public Item RefLimitsItem { get; set; } = new Item();
        public Weldment RefLimitsWeldment { get; set; } = new Weldment();
        public Device RefLimitsDevice { get; set; } = new Device();

        // private storage for "lazy loaded" RefList (i.e., reference limit signals)
        private bool refListLoaded = false;
        private List<ReferenceLimit> refList;
        public List<ReferenceLimit> RefList
        {
            get
            {
                // The flag, not a null check, guards the load, so a load that yields null, or an
                // explicit null set, is never retried.
                if (!refListLoaded)
                {
                    LoadRefList();
                    refListLoaded = true;
                }
                return refList;
            }
            set
            {
                refList = value;
                refListLoaded = true;
            }
        }

        public ReferenceLimits Copy()
        {
            ReferenceLimits rl = new ReferenceLimits();
            rl.DbGuid = DbGuid;
            rl.Id = Id;
            rl.Description = Description;
            rl.RefLimitsAnalysisParameters = RefLimitsAnalysisParameters;
            rl.RefLimitsItem = RefLimitsItem.Copy();
            rl.RefLimitsWeldment = RefLimitsWeldment.Copy();
            rl.RefLimitsDevice = RefLimitsDevice.Copy();
            // Reading RefList here can trigger the storage load. The copy starts from an empty,
            // already loaded list, so its own getter does not query storage before adding.
            rl.RefList = new List<ReferenceLimit>();
            // The list is new, but it holds the same ReferenceLimit instances as the source, so
            // editing one entry affects both.
            foreach (ReferenceLimit rb in RefList)
            {
                rl.RefList.Add(rb);
            }
            return rl;
        }

        /// <summary>
        /// Runs only from the RefList getter, using whatever DbGuid holds at the first read; a
        /// later DbGuid change does not trigger a reload.
        /// </summary>
        private void LoadRefList()
        {
            DataAccessor dba = new DataAccessor();
            refList = dba.GetReferenceLimit(DbGuid.ToString());
        }

    }
}
