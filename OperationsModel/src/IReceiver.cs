/*
 * Contract for anything a command can run; Action returns the running task.
 */
using System;
using System.Threading.Tasks;

namespace Operations.Model
{
    public interface IReceiver
    {
        Task Action();
    }
}
