// Stand-in for UnityEngine.Animator and the animation state types (engine stand-in): no clip plays. An animator
// keeps the parameters set on it and its controller; its time runs with the game time from when it was last set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField]
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        double timeAtSet;
        float setAt;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }

        public void SetTime(double time)
        {
            timeAtSet = time;
            setAt = Time.time;
        }

        public double GetTime()
        {
            return timeAtSet + (Time.time - setAt);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
    }
}
