// Stand-in for TouchScript.Behaviors.Visualizer's TouchProxyBase: the visualizer's per-touch object; with no device here the visualizer never shows, moves or hides one.
using UnityEngine;

namespace TouchScript.Behaviors.Visualizer
{
    public class TouchProxyBase : MonoBehaviour
    {
        public virtual void update(TouchPoint touch)
        {
        }

        protected virtual void show()
        {
        }

        protected virtual void hide()
        {
        }
    }
}
