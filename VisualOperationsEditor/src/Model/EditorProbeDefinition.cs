/*
 * Static, process-wide holder for one probe definition and its change handler; setting the
 * property raises nothing by itself.
 */
using System;
using WeldMonitorCommonClasses.Model;

namespace VisualOperationsEditor.Model
{
    public static class EditorProbeDefinition
    {
        public static EventHandler ProbeDefinitionChanged;
        public static ProbeDefinition ProbeDefinition { get; set; }
    }
}
