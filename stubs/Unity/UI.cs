// Stand-in for Unity's UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: widgets that hold their state, events that call their listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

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
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>
        /// Looks up an Image on the same object; Unity's Selectable.image is its targetGraphic cast
        /// to Image, which may sit on another object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>
        /// Nothing here checks interactable, and only a direct Invoke raises onClick; Unity's
        /// Button fires it on a click while interactable.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() => calls.Clear();

        // A copy for Instantiate: listeners on objects of the copied tree move to their copies.
        internal UnityEventBase Clone(Func<object, object> remap)
        {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in calls)
            {
                object target = d.Target is Object ? remap(d.Target) : d.Target;
                e.calls.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
