/*
 * Base node of an operation graph in which each node computes once on a background task and
 * downstream nodes pull results from upstream ones. FunctionSetup wires the inputs and then loads
 * the parameters. Action starts the task at most once, and that task runs the subclass's DoAction
 * and then sets HasRun. Subclass getters check HasRun, call Action if no task exists yet and wait
 * on CalculationTask, so the first request made anywhere in the graph triggers the upstream work.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public class Operation : IReceiver
    {
        public Operation()
        {
        }

        public virtual Task Action()
        {
            if (!HasRun)
            {
                // The lock and the second null check stop two callers that both saw HasRun as
                // false from each starting a task.
                lock (lockObject)
                {
                    if (CalculationTask == null)
                    {
                        // Only start a task if one doesn't already exist for this node.
                        CalculationTask = Task.Factory.StartNew(() =>
                        {
                            DoAction();
                            // HasRun is set only after DoAction returns. If DoAction throws, the
                            // task ends faulted, HasRun stays false, and later waits rethrow the
                            // exception.
                            HasRun = true;
                        });
                    }
                }
            }

            // Returns the existing task even when HasRun is already true, so a caller can still
            // wait on it.
            Task tempTask = CalculationTask;
            return tempTask;
        }

        public virtual void DoAction()
        {

        }
        public void FunctionSetup(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            try
            {
                // Inputs are wired before parameters are loaded, and an exception in SetInputs
                // skips LoadParameters entirely.
                SetInputs(f, fList);
                LoadParameters(f.Parameters);
            }
            catch (Exception e)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Error processing inputs/parameters.");
                logger.Error(e);
            }
        }

        public void FunctionSetupForVisualEditor(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            try
            {
                SetInputsForVisualEditor(f, fList);
                LoadParameters(f.Parameters);
            }
            catch (Exception e)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Error processing inputs/parameters.");
                logger.Error(e);
            }
        }

        public virtual void SetInputs(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {

        }

        public virtual void SetInputsForVisualEditor(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {

        }

        public void VisualEditorFunctionSetup(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            try
            {
                // Only the inputs are wired here; no parameters are loaded.
                SetInputs(f, fList);
            }
            catch (Exception e)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Error processing inputs/parameters.");
                logger.Error(e);
            }
        }

        public virtual void LoadParameters(Dictionary<string, string> parameters)
        {

        }

        private object lockObject = new object();

        public bool HasRun { get; set; } = false;
        public Task CalculationTask = null;

        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public void ProcessMessage(string message)
        {
            // Every reported message is both logged and added to OperationsMessages.
            logger.Error(message);
            OperationsMessages.Add(message);
        }
    }
}
