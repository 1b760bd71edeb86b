/*
 * Numbers each GoalEffect in creation order from a static counter. ResetDelay saves the count so
 * far and restarts the counter at 0, and GetAndResetLastGlobalSerial hands that count out once:
 * three effects get serials 0, 1 and 2, and ResetDelay stores 3.
 */
using UnityEngine;
using DG.Tweening;

public partial class GoalEffect : Effect
{
    Vector3 fromPosition;
    Cell.Tags tag;
    float duration;
    int serial;

	static int lastGlobalSerial;

    public GoalEffect (Vector3 from, Cell.Tags t)
    {
        fromPosition = from;
        tag = t;
        serial = globalSerial;
        globalSerial++;
    }

    static int globalSerial = 0;

	public static void ResetDelay()
	{
		lastGlobalSerial = globalSerial;
		globalSerial = 0;
	}

	public static int GetAndResetLastGlobalSerial()
	{
		int ret = lastGlobalSerial;
		lastGlobalSerial = 0;
		return ret;
	}

    public override float GetDuration()
    {
        return duration;
    }
}
