using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A goal counter of the game's top bar (stars, suns or moons): how many goal cells of its kind are on the board. A
/// count of -1 means the stage has none left (or never had any) and shows no number.
/// </summary>
public class GoalView : MonoBehaviour
{
    public Text CountText;
    int count = -1;

    public void SetCount(int n)
    {
        count = n;
        CountText.text = count > 0 ? count.ToString() : string.Empty;
    }

    /// <summary>
    /// Placed goal cells add to the count; a goal that flies in from a cleared block takes one off (-1).
    /// </summary>
    public void Increment(int n)
    {
        SetCount(System.Math.Max(count, 0) + n);
    }
}
