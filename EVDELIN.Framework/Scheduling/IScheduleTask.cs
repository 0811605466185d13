/*
 * Holds the context and task identifiers of a scheduled task.
 */
namespace EVDELIN.Framework.Scheduling
{
    public interface IScheduleTask
    {
        string ContextId { get; set; }
        string TaskId { get; set; }
    }

}
