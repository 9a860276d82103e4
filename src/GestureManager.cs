using UnityEngine;

/// <summary>
/// 手势管理器: registered with the other managers; no member is called yet.
/// </summary>
public class GestureManager : MonoBehaviour
{
}
