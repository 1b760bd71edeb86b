using UnityEngine;
using DG.Tweening;

/// <summary>
/// GoalEffect's flight: the goal's symbol (star, sun or moon) shows on the cleared block, waits its turn in the
/// batch, flies at GoalSpeed to its goal's anchor and there takes one off its GoalView.
/// </summary>
public partial class GoalEffect
{
    public override void Run()
    {
        EffectHub hub = EffectHub.Instance;
        GameObject symbol = hub.StarGoalSymbol;
        Vector3 anchor = hub.StarGoalAnchor;
        GoalView view = hub.StarGoalView;
        if (tag == Cell.Tags.Holy)
        {
            symbol = hub.SunGoalSymbol;
            anchor = hub.SunGoalAnchor;
            view = hub.SunGoalView;
        }
        else if (tag == Cell.Tags.Shadow)
        {
            symbol = hub.MoonGoalSymbol;
            anchor = hub.MoonGoalAnchor;
            view = hub.MoonGoalView;
        }

        GameObject flying = Object.Instantiate(symbol);
        flying.transform.position = fromPosition;
        float wait = hub.GoalDelay + serial * hub.GoalInterval + hub.GoalStayTime;
        float flight = hub.GoalSpeed > 0 ? Vector3.Distance(fromPosition, anchor) / hub.GoalSpeed : 0f;
        duration = wait + flight;

        DOTween.Sequence()
            .AppendInterval(wait)
            .Append(flying.transform.DOMove(anchor, flight))
            .AppendCallback(() =>
            {
                new ParticleEffect(hub.GoalParticleSystem, null, anchor).Run();
                view.Increment(-1);
                Object.Destroy(flying);
            });
    }
}
