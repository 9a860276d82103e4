using UnityEngine;

/// <summary>
/// Scripts run their timers as coroutines on this component.
/// </summary>
public class TimerManager : MonoBehaviour
{
    public void Initialize()
    {
        StopAllCoroutines();
    }
}
