/*
 * Contract for receivers of event-manager notifications; param defaults to null.
 */
using UnityEngine;
using ZennoVia.EnumList;

namespace ZennoVia
{
    public interface IEventListener
    {
        void OnEvent(EVENT_TYPE eventType, Component sender, object param = null);
    }
}
