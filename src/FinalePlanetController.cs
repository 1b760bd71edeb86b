/*
 * Hides this object at start unless the stage named StageName is cleared.
 */
using UnityEngine;

public class FinalePlanetController : MonoBehaviour
{
    public string StageName;
    void Start()
    {
        if(Base.Instance.PlayerData.Stage.GetState(StageName)!=StageState.Clear)
        {
            gameObject.SetActive(false);
        }
    }
}
