using UnityEngine;

/// <summary>
/// Pool agent; scripts only name it as a delegate argument.
/// </summary>
public class PrefabPoolAgent : MonoBehaviour
{
}
