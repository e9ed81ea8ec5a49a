// Stand-in for Unity's UI and events, not Unity itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke() => calls.ForEach(call => call());

        // Unity points a copied button's calls on its own components at the copy's.
        internal UnityEvent Copy(GameObject original, GameObject copy) => new UnityEvent
        {
            calls = calls.Select(call => call.Target is Component target && target.gameObject == original
                ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), copy.components[original.components.IndexOf(target)], call.Method)
                : call).ToList()
        };
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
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
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
