/*
 * Command whose Execute calls the receiver's Action and does not wait on the returned Task.
 */
using System;

namespace Operations.Model
{
    class ConcreteCommand : Command
    {
        public ConcreteCommand(IReceiver receiver) : base(receiver) { }

        public override void Execute()
        {
            receiver.Action();
        }
    }
}
