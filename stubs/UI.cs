// Stand-in for the Unity engine's UI and event system: records of what would be shown, nothing
// drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        float m_fillAmount = 1;
        public float fillAmount { get => m_fillAmount; set => m_fillAmount = Mathf.Clamp(value, 0, 1); }
    }

    public class Slider : MonoBehaviour
    {
        float m_value;
        public RectTransform fillRect;
        /// <summary>
        /// The range is fixed at 0 to 1 in this stub; Unity's Slider clamps to its own minValue and
        /// maxValue.
        /// </summary>
        public float value { get => m_value; set => m_value = Mathf.Clamp(value, 0, 1); }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public void Select() => EventSystems.EventSystem.current.currentSelectedGameObject = gameObject;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; internal set; }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}

// The scripts only import this namespace.
namespace UnityEngine.UIElements
{
    static class Module { }
}
