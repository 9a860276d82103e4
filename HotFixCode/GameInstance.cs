/*
 * Game instance whose pre-initialization only writes a log line.
 */
using UnityEngine;

namespace HotFixCode
{
    public class GameInstance
    {
        public void PreInit()
        {
            Debug.Log("GameInstance.PreInit");
        }
    }
}
