/*
 * Shows a particle effect that follows a touch point for as long as the touch is shown.
 */
using UnityEngine;
using TouchScript.Behaviors.Visualizer;
using TouchScript;

public class MapTouchEffect : TouchProxyBase
{
    public GameObject ParticlePrefab;
    private GameObject effect;

    public override void update(TouchPoint touch)
    {
        if(effect != null)
        {
            // Placing the effect at the near clip plane keeps it just in front of the camera.
            effect.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(touch.Position.x, touch.Position.y, Camera.main.nearClipPlane));
        }
    }

    protected override void show()
    {
        effect = Instantiate(ParticlePrefab);
    }

    protected override void hide()
    {
        if(effect != null)
        {
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            // The effect is destroyed once its current cycle ends, so particles already emitted
            // can finish.
            Destroy(effect, particle.duration - particle.time);
            effect = null;
        }
    }
}
