// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces and the pointer event data the host hands them.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        /// <summary>
        /// Unity's constructor takes an EventSystem; these need none, and one sets the position.
        /// </summary>
        public PointerEventData() { }

        public PointerEventData(Vector2 position) { this.position = position; }
    }
}
