// Stand-in for the Unity engine's UnityEngine.EventSystems (IDragHandler, PointerEventData); not the real engine.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    // The engine's constructor takes an EventSystem; the stand-in has none, so it is parameterless.
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
