// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and InputField (engine stand-in): they keep
// their state and raise their events as in Unity (a toggle raises onValueChanged when isOn changes, and turning one
// on turns the others of its group off); no pointer reaches them here.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // The object's own Graphic, as the editor sets it when the component is added.
        public Graphic targetGraphic
        {
            get { return GetComponent<Graphic>(); }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        // The group this toggle belongs to, as a scene sets it.
        public ToggleGroup group;

        [SerializeField]
        bool m_IsOn;
        [SerializeField]
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && group != null && isActiveAndEnabled)
                    group.TurnOthersOff(this);
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        // The active, enabled toggles of this group.
        Toggle[] Members()
        {
            return Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this && t.isActiveAndEnabled);
        }

        internal void TurnOthersOff(Toggle on)
        {
            foreach (Toggle t in Members())
                if (t != on)
                    t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle t in Members())
                t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField]
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
        }
    }
}
