/*
 * Callback contract for a tracking event whose argument may be of any type.
 */
namespace Percent.Event
{
    public interface ITrackingEventListener
    {
        void onTriggerTrackingEvent<T>(T arg);
    }
}
