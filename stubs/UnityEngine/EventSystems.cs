// Stand-in for the Unity engine: the pointer-event interfaces and UIBehaviour of the UI event system.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
