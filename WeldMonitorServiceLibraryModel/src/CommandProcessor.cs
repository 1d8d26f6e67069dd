/*
 * Parses one comma-separated command string, dispatches on its first field to the matching
 * WeldMonitorService operation, and returns that operation's result as text. Each instance holds
 * its own WeldMonitorService, whose methods forward to the shared StaticCallbacks.CommonMethods.
 */
using System;
using System.Linq;

namespace WeldMonitorServiceLibrary.Model
{
    public class CommandProcessor
    {
        private WeldMonitorService service;

        public CommandProcessor()
        {
            this.service = new WeldMonitorService();
        }

        public string ProcessCommand(string weldMonitorCommand)
        {
            // Returned unchanged when the first field matches none of the cases, for example
            // "Foo,1".
            string returnValue = "Unknown command";

            var commandParameters = weldMonitorCommand.Split(',').ToList();

            switch (commandParameters[0])
            {
                case "LoadOperation":
                    returnValue = service.LoadOperation(commandParameters[1]);
                    break;

                case "SetOperationParameter":
                    // Fields are positional; for example, "SetOperationParameter,3,Speed,10" gives
                    // sequence 3, key "Speed" and value "10", and the bool result becomes "True"
                    // or "False". Too few fields or a non-numeric sequence throws to the caller.
                    var sequenceNumber = Convert.ToInt32(commandParameters[1]);
                    returnValue = service.SetOperationParameter(sequenceNumber, commandParameters[2], commandParameters[3]).ToString();
                    break;

                case "StartOperationSequence":
                    returnValue = service.StartOperationSequence().ToString();
                    break;

                case "StopOperationSequence":
                    returnValue = service.StopOperationSequence().ToString();
                    break;

                case "ClearOperationParameters":
                    returnValue = service.ClearOperationParameters().ToString();
                    break;
            }

            return returnValue;
        }
    }
}
