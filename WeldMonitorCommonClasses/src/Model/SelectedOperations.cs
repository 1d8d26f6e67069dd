/*
 * Holds a named set of operation diagrams with their saved connectors and groups. It loads and
 * saves them through OperationsFile and reports which display windows the set needs by scanning
 * the operation names. The Requires properties recompute on each read by walking OperationList, so
 * they need a loaded list; a null list throws.
 */
using System.Collections.Generic;

using OperationsCommon.Model;

namespace WeldMonitorCommonClasses.Model
{
    public partial class SelectedOperations
    {
        public string Id { get; set; }
        public List<OperationDiagramData> OperationList { get; set; }
        public List<SavedConnector> SavedConnectors { get; set; }
        public List<SavedGroup> SavedGroups { get; set; }
        public bool OperationsLoaded { get; set; } = false;

        public SelectedOperations()
        {
        }

        public bool LoadOperations(string operationsId, bool calledFromService)
        {
            bool successful = false;
            // OperationsLoaded is reset before loading, so a failed load leaves it false.
            OperationsLoaded = false;
            Id = operationsId;

            OperationsFile operationsFile = new OperationsFile();

            operationsFile.CalledFromService = calledFromService;

            // The list, connectors and groups are taken even when the file reports an error; only
            // the return value and OperationsLoaded show the failure.
            OperationList = operationsFile.LoadOperations(Id);
            SavedConnectors = operationsFile.SavedConnectors;
            SavedGroups = operationsFile.SavedGroups;

            if (operationsFile.ErrorOccured == false)
            {
                OperationsLoaded = true;
                successful = true;
            }

            return successful;
        }

        public void SaveOperations(string operationsId)
        {
            // Id changes to the saved name before writing, so the object then refers to the new
            // set name.
            Id = operationsId;

            OperationsFile operationsFile = new OperationsFile();
            operationsFile.OperationList = OperationList;
            operationsFile.SavedConnectors = SavedConnectors;
            operationsFile.SavedGroups = SavedGroups;

            operationsFile.SaveOperations(Id);
        }

        /// <summary>
        /// Every read rescans OperationList, so a change to the list shows up on the next read
        /// without any refresh.
        /// </summary>
        public bool RequiresPlotWindow
        {
            get
            {
                return CheckRequiresPlotWindow();
            }
        }

        /// <summary>
        /// Stops at the first plot operation found; an empty list gives false.
        /// </summary>
        private bool CheckRequiresPlotWindow()
        {
            bool requiresPlotWindow = false;

            foreach (OperationDiagramData operationDiagramData in OperationList)
            {
                if (operationDiagramData.OperationName == "PlotWaveform" ||
                    operationDiagramData.OperationName == "PlotBinaryWaveform" ||
                    operationDiagramData.OperationName == "PlotAnalogBinaryWaveform")
                {
                    requiresPlotWindow = true;
                    break;
                }
            }

            return requiresPlotWindow;
        }

        public bool RequiresBinaryResultsWindow
        {
            get
            {
                return CheckRequiresBinaryResultsWindow();
            }
        }

        /// <summary>
        /// Same scan, matching only DisplayBinaryResult with an exact, case-sensitive comparison.
        /// </summary>
        private bool CheckRequiresBinaryResultsWindow()
        {
            bool requiresBinaryResultsWindow = false;

            foreach (OperationDiagramData operationDiagramData in OperationList)
            {
                if (operationDiagramData.OperationName == "DisplayBinaryResult")
                {
                    requiresBinaryResultsWindow = true;
                    break;
                }
            }

            return requiresBinaryResultsWindow;
        }

        public bool RequiresDisplayExecutionTimeWindow
        {
            get
            {
                return CheckRequiresDisplayExecutionTimeWindow();
            }
        }

        /// <summary>
        /// Same scan again, for DisplayExecutionTime.
        /// </summary>
        private bool CheckRequiresDisplayExecutionTimeWindow()
        {
            bool requiresDisplayExecutionTimeWindow = false;

            foreach (OperationDiagramData operationDiagramData in OperationList)
            {
                if (operationDiagramData.OperationName == "DisplayExecutionTime")
                {
                    requiresDisplayExecutionTimeWindow = true;
                    break;
                }
            }

            return requiresDisplayExecutionTimeWindow;
        }
    }
}
