// Stand-in for CinemaDirector's Cutscene: with no timeline player here, a cutscene plays in one frame: Play raises CutsceneStarted,
// and the next frame every global event's Trigger runs in hierarchy order, then CutsceneFinished.
using System;
using System.Collections;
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
            StartCoroutine(Run());
        }

        IEnumerator Run()
        {
            yield return null;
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
