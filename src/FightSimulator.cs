/*
 * Defines per-id fight settings; GetFightConfig always returns null and FightDataSimulate always
 * reads false, so no configuration is supplied.
 */
using UnityEngine;
using SG;

public class FightSimulator : MonoBehaviour {

  public static FightConfig GetFightConfig(uint cid) {
    return null;
  }

  public static bool FightDataSimulate { get { return false; } }
  public class FightConfig {
    public uint id;
    public float speed1;
    public uint range;
    public float rate;
    public float atkEnd;
    public uint atkType;
    public float dieDelay;
    public float asdelay;
  }
}
