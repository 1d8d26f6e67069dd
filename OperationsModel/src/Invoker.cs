/*
 * Queues commands. ExecuteCommand starts each queued command on its own task without waiting, so
 * the commands run concurrently and the call returns at once. The task objects are not kept, so
 * nothing here observes when a command finishes or fails.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Operations.Model
{
    class Invoker
    {
        private List<Command> _commandList = new List<Command>();

        public Invoker()
        {
        }

        public void AddCommand(Command commandObject)
        {
            _commandList.Add(commandObject);
        }

        public void ExecuteCommand(bool performsDataAcquisition)
        {
            foreach (Command cmd in _commandList)
            {
                Task.Factory.StartNew(() =>
                {
                    cmd.Execute();
                });
              
            }
        }
    }
}
