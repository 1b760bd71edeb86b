// Replacement for MonsterLove.StateMachine's StateBehaviour (old API): calls the component's State_Enter, State_Update and State_Exit methods by name; an IEnumerator Enter or Exit runs as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateBehaviour : MonoBehaviour
    {
        /// <summary>
        /// A state here keeps only Enter, Update and Exit. MonsterLove's StateBehaviour also calls
        /// a state's LateUpdate and FixedUpdate methods, which this stub never looks for.
        /// </summary>
        sealed class State
        {
            public Enum Value;
            public Func<IEnumerator> Enter;
            public Action Update;
            public Func<IEnumerator> Exit;
        }

        // One running Enter or Exit coroutine; Over is set when it ends.
        sealed class Transition
        {
            public Coroutine Routine;
            public bool Over;
        }

        Dictionary<Enum, State> states;
        State current;
        Transition transition;
        State queued;

        /// <summary>Finds the State_Enter/State_Update/State_Exit methods for each value of T.</summary>
        public void Initialize<T>() where T : struct, Enum
        {
            states = new Dictionary<Enum, State>();
            current = null;
            queued = null;
            transition = null;
            foreach (Enum value in Enum.GetValues(typeof(T)))
            {
                if (states.ContainsKey(value))
                    continue;
                string name = value.ToString();
                states[value] = new State
                {
                    Value = value,
                    Enter = Routine(Find(name + "_Enter")),
                    Update = Plain(Find(name + "_Update")),
                    Exit = Routine(Find(name + "_Exit"))
                };
            }
            StateMachineDriver.For(this);
        }

        /// <summary>Exit of the current state, then Enter of the new one. While an Enter or Exit coroutine runs,
        /// the change waits until it has finished (the library's safe transition).</summary>
        public void ChangeState(Enum newState)
        {
            if (states == null)
                throw new InvalidOperationException("Call Initialize<T>() before ChangeState on " + GetType().Name);
            State next;
            if (newState == null || !states.TryGetValue(newState, out next))
                throw new ArgumentException("No state " + newState + " on " + GetType().Name);
            if (InTransition)
            {
                queued = next;
                return;
            }
            queued = null;
            if (next == current)
                return;
            IEnumerator exit = current != null && current.Exit != null ? current.Exit() : null;
            if (exit != null)
            {
                Run(ExitThenEnter(exit, next));
                return;
            }
            current = next;
            IEnumerator enter = next.Enter != null ? next.Enter() : null;
            if (enter != null)
                Run(enter);
        }

        public Enum GetState()
        {
            return current != null ? current.Value : null;
        }

        bool InTransition
        {
            get { return transition != null && !transition.Over && (transition.Routine == null || !transition.Routine.Done); }
        }

        /// <summary>Called every frame by the driver: the current state's Update, unless a transition runs.</summary>
        internal void UpdateState()
        {
            if (current != null && current.Update != null && !InTransition)
                current.Update();
        }

        IEnumerator ExitThenEnter(IEnumerator exit, State next)
        {
            yield return exit;
            current = next;
            IEnumerator enter = next.Enter != null ? next.Enter() : null;
            if (enter != null)
                yield return enter;
        }

        void Run(IEnumerator routine)
        {
            Transition t = new Transition();
            transition = t;
            Coroutine c = StartCoroutine(Running(routine, t));
            t.Routine = c;
            if (c == null)
                t.Over = true;
        }

        IEnumerator Running(IEnumerator routine, Transition t)
        {
            yield return routine;
            t.Over = true;
            if (transition == t)
                transition = null;
            if (queued != null)
            {
                State next = queued;
                queued = null;
                ChangeState(next.Value);
            }
        }

        MethodInfo Find(string name)
        {
            for (Type t = GetType(); t != null && t != typeof(StateBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                        return m;
            return null;
        }

        Action Plain(MethodInfo m)
        {
            return m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m, false);
        }

        Func<IEnumerator> Routine(MethodInfo m)
        {
            if (m == null)
                return null;
            if (m.ReturnType == typeof(IEnumerator))
                return (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), this, m);
            Action call = (Action)Delegate.CreateDelegate(typeof(Action), this, m, false);
            if (call == null)
                return null;
            return () =>
            {
                call();
                return null;
            };
        }
    }

    /// <summary>Hidden helper added by Initialize: sends the owner's state Update every frame, so a subclass that
    /// declares its own Update message still gets its states updated.</summary>
    internal sealed class StateMachineDriver : MonoBehaviour
    {
        [SerializeField]
        StateBehaviour owner;

        internal static void For(StateBehaviour owner)
        {
            foreach (StateMachineDriver d in owner.GetComponents<StateMachineDriver>())
                if (d.owner == owner)
                    return;
            StateMachineDriver driver = owner.gameObject.AddComponent<StateMachineDriver>();
            driver.owner = owner;
            driver.hideFlags = HideFlags.HideInInspector;
        }

        void Update()
        {
            if (owner == null)
                Destroy(this);
            else if (owner.isActiveAndEnabled)
                owner.UpdateState();
        }
    }
}
