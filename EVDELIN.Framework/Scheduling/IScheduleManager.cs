/*
 * Starts and stops scheduling as a whole.
 */
namespace EVDELIN.Framework.Scheduling
{
    public interface IScheduleManager
    {
        void Start();
        void Stop();
    }

}
