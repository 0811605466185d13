/*
 * Runs a task, given the details of the current execution.
 */
namespace EVDELIN.Framework.Scheduling
{
    public interface ITask
    {
        void ExecuteTask(TaskExecutionEventArgs args);
    }
}
