// Stand-in for CinemaDirector's Cutscene: with no timeline player here, Play runs the cutscene at once: CutsceneStarted, every global event's Trigger in hierarchy order, CutsceneFinished.
using System;
using UnityEngine;

namespace CinemaDirector
{
    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public class CutsceneEventArgs : EventArgs
    {
    }

    public class Cutscene : MonoBehaviour
    {
        public enum CutsceneState
        {
            Inactive,
            Playing,
            Paused
        }

        CutsceneState state = CutsceneState.Inactive;

        public event CutsceneHandler CutsceneStarted;
        public event CutsceneHandler CutsceneFinished;

        public CutsceneState State
        {
            get { return state; }
        }

        public void Play()
        {
            if (state == CutsceneState.Playing)
                return;
            state = CutsceneState.Playing;
            if (CutsceneStarted != null)
                CutsceneStarted(this, new CutsceneEventArgs());
            foreach (CinemaGlobalEvent item in GetComponentsInChildren<CinemaGlobalEvent>())
            {
                try
                {
                    item.Trigger();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            state = CutsceneState.Inactive;
            if (CutsceneFinished != null)
                CutsceneFinished(this, new CutsceneEventArgs());
        }
    }
}
