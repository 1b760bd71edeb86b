using DG.Tweening;

/// <summary>
/// A visual effect that a sequence plays: Queue puts Run on the sequence, GetDuration tells how long it shows.
/// </summary>
public interface IEffect
{
    void Run();
    float GetDuration();
    void Queue(Sequence seq);
}
