// Stand-in for CinemaDirector's CinemaGlobalEvent and its item attribute: a timeline item the cutscene triggers when it plays.
using System;
using UnityEngine;

namespace CinemaDirector
{
    public abstract class CinemaGlobalEvent : MonoBehaviour
    {
        public abstract void Trigger();

        public virtual void Reverse()
        {
        }
    }

    public enum CutsceneItemGenre
    {
        GlobalItem
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CutsceneItemAttribute : Attribute
    {
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
        {
        }
    }
}
