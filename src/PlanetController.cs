/*
 * Dims a stage's planet while the stage is locked and brightens it once the stage opens. A locked
 * planet waits for the Hero to start moving to this stage. It then tweens the material's
 * _Multiplier from its dim value to one over a second and, when the tween completes, enables the
 * animator and collider. A successful data sync applies the current state at once, without the
 * tween.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class PlanetController : MonoBehaviour
{
    public Material PlanetMaterial;
    public Animator PlanetAnimator;
    public string StageName;
    public BoxCollider2D Collider;

    private void Start()
    {
        if(Base.Instance.PlayerData.Stage.GetState(StageName) == StageState.Lock)
        {
            // RGB is scaled to a tenth and alpha is kept at 1.
            PlanetMaterial.SetVector("_Multiplier", new Vector4(0.1f, 0.1f, 0.1f, 1));
            Hero.Instance.BeginMove += OnHeroBeginMove;
        }
        else
        {
            PlanetMaterial.SetVector("_Multiplier", Vector4.one);
            EnableComponents();
        }
    }

    private void OnEnable()
    {
        Base.Instance.PlayerData.SyncSuccessEvent.AddListener(OnSyncSuccess);
    }

    private void OnDisable()
    {
        // Removing a handler that was never added does nothing, as with unlocked planets that
        // never subscribed.
        Hero.Instance.BeginMove -= OnHeroBeginMove;
        Base.Instance.PlayerData.SyncSuccessEvent.RemoveListener(OnSyncSuccess);
    }

    private void OnSyncSuccess()
    {
        if(Base.Instance.PlayerData.Stage.GetState(StageName) == StageState.Lock)
        {
            PlanetMaterial.SetVector("_Multiplier", new Vector4(0.1f, 0.1f, 0.1f, 1));
        }
        else
        {
            PlanetMaterial.SetVector("_Multiplier", Vector4.one);
            EnableComponents();
        }
    }

    private void EnableComponents()
    {
        if(PlanetAnimator != null)
        {
            PlanetAnimator.enabled = true;
        }

        if (Collider != null)
        {
            Collider.enabled = true;
        }
    }

    private void OnHeroBeginMove(string dest)
    {
        if(dest == StageName)
        {
            DOTween.To(() => PlanetMaterial.GetVector("_Multiplier"), (x) => { PlanetMaterial.SetVector("_Multiplier", x); }, Vector4.one, 1f)
                .OnComplete(EnableComponents);

            // Unsubscribing after the first match makes the tween run only once.
            Hero.Instance.BeginMove -= OnHeroBeginMove;
        }
    }
}
