/*
 * A named schedule that can be started and stopped.
 */
namespace EVDELIN.Framework.Scheduling
{
    public interface ISchedule
    {
        string Name { get; set; }
        void Start();
        void Stop();
    }

}
