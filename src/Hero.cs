/*
 * Moves the map hero between stations with a small state machine. Init waits a frame, repairs
 * stage states and places the hero, then goes to Idle. It goes to Wait instead when a cleared
 * station's next stage is still locked. Wait polls until the map reports idle and the daily reward
 * UI is gone, then Move tweens to the new station, opens its stage if locked and returns to Idle.
 * Input is switched off while moving and stays off until UnlockInput is called.
 */
using UnityEngine;
using System.Collections;
using MonsterLove.StateMachine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;
using TouchScript.Gestures;

public class Hero : StateBehaviour
{
    public enum State
    {
        Init = 0,
        Idle,
        Wait,
        Move,
    }
    public event UnityAction<bool> Unlock;
    public event UnityAction Init;
    public event UnityAction<string> BeginMove;

    public Animator ani;
    public static Hero Instance { get; private set; }
    public GameObject DailyRewardUI;

    /// <summary>
    /// Height above a station's position where the hero stands; both Jump and Move add it.
    /// </summary>
    Vector3 offset = new Vector3(0, 0.8f, 0);
    bool mapIdleEntered;
    StationInfo currentStation;
    StationInfo previousStation;
    /// <summary>
    /// Holds the EventSystem that Move disabled; a non-null value also marks input as locked.
    /// </summary>
    GameObject eventSystem;
    public TransformGesture CameraGesture;

    public float Duration = 0.1f;
    public bool IsMoving { get; private set; }

    void Awake()
    {
        Instance = this;
        IsMoving = false;
    }

    void Start()
    {
        Initialize<State>();
        ChangeState(State.Init);
    }

    void OnEnable()
    {
        MapManager.IdleEntered += OnMapIdleEntered;
    }
    void OnDisable()
    {
        MapManager.IdleEntered -= OnMapIdleEntered;
    }

    void OnMapIdleEntered()
    {
        mapIdleEntered = true;
    }

    IEnumerator Init_Enter()
    {
        yield return null;
        if (Base.Instance.PlayerData.Stage.GetState(StationManager.CurrentStation)==StageState.Lock)
        {
            //Hack for new game. Either hero's "unlock" has not be invoked yet
            Base.Instance.PlayerData.Stage.Update(StationManager.CurrentStation, StageState.Open);
            Base.Instance.PlayerData.Stage.Save();
        }
        InvokeUnlock(false);
        bool needMove = false;
        if (Base.Instance.PlayerData.Stage.GetState(StationManager.CurrentStation) == StageState.Clear)
        {
            //Hack for backward comp. If the next stage of the current clear stage is still locked, but the current scene is unlocked, set as next stage.
            string nextStageName = Stages.GetNextStage(StationManager.CurrentStation);
            // An empty name means there is no next stage. When the next stage is locked,
            // CurrentStation moves to it, so previousStation and currentStation below describe the
            // pending step.
            if(nextStageName.Length>0 && Base.Instance.PlayerData.Stage.GetState(nextStageName)== StageState.Lock)
            {
                needMove = true;
                StationManager.CurrentStation = nextStageName;
            }
        }
        StationManager.Instance.GetPreviousAndCurrentStationInfo(out previousStation, out currentStation);

        if (needMove)
        {
            //Incomplete play session in previous version: Stay behind until the missing “move” animation triggered and continues
            Jump(previousStation);
            ChangeState(State.Wait);
        }
        else
        {
            //Player move to the last opened scene on start
            if (currentStation == null)
            {
                var names = MapManager.GetMap().StationNames;
                var data = Base.Instance.PlayerData.Stage;
                // Scans from the end of StationNames, so the last station that is not locked
                // becomes current.
                for (int i = names.Count - 1; i >= 0; i--)
                {
                    if (data.GetState(names[i])!=StageState.Lock)
                    {
                        StationManager.CurrentStation = names[i];
                        StationManager.Instance.GetPreviousAndCurrentStationInfo(out previousStation, out currentStation);
                        break;
                    }
                }
            }
            Jump(currentStation);
            ChangeState(State.Idle);
        }
        Camera.main.GetComponent<CameraController>().LookAt(transform.position);
        Init();
    }

    void Wait_Update()
    {
        // DailyRewardUI == null also becomes true once that object is destroyed, because Unity
        // overrides equality for destroyed objects. Move switches the state, so this triggers
        // once.
        if (mapIdleEntered && DailyRewardUI == null)
        {
            Move(previousStation,currentStation);
        }
    }

    void Move_Enter()
    {
        IsMoving = true;
    }

    void Move_Update()
    {
        Camera.main.GetComponent<CameraController>().LookAt(transform.position);
    }

    void Move_Exit()
    {
        IsMoving = false;
    }

    private void Move(StationInfo from, StationInfo to)
    {
        PlayerData playerData = Base.Instance.PlayerData;
        Sequence seq = DOTween.Sequence();
        // The hero snaps to the start station first, then the tween runs for Duration seconds. The
        // end callback unlocks and announces the stage only if the current station is still
        // locked.
        Jump(from);
        ani.SetTrigger("nolight");
        Vector3 toPos = to.Position + offset;
        seq.Append(transform.DOMove(toPos, Duration));
        seq.AppendCallback(delegate
        {
            if (playerData.Stage.GetState(StationManager.CurrentStation) == StageState.Lock)
            {
                playerData.Stage.Update(to.Name, StageState.Open);
                playerData.Stage.Save();
                ani.SetTrigger("unlock");
                InvokeUnlock(true);
            }
            ChangeState(State.Idle);
        });
        ChangeState(State.Move);
        if (BeginMove != null)
        {
            BeginMove(to.Name);
        }

        // Only the first Move in a locked stretch disables input; later moves keep the stored
        // reference.
        if (eventSystem == null)
        {
            eventSystem = EventSystem.current.gameObject;
            if (eventSystem != null)
            {
                eventSystem.SetActive(false);
            }
            CameraGesture.enabled = false;
        }
    }

    public void UnlockInput()
    {
        // Does nothing when input is not locked.
        if (eventSystem != null)
        {
            eventSystem.SetActive(true);
            eventSystem = null;
            CameraGesture.enabled = true;
        }
    }

    public void Jump(StationInfo to)
    {
        transform.position = to.Position + offset;
    }

    public void InvokeUnlock(bool hasAni = false)
    {
        if (Unlock != null)
            Unlock(hasAni);
    }
}
