/*
 * Base command that stores the receiver which each subclass's Execute acts on.
 */
namespace Operations.Model
{
    abstract class Command
    {
        protected IReceiver receiver;

        public Command(IReceiver receiver)
        {
            this.receiver = receiver;
        }

        public abstract void Execute();
    }
}
