/*
 * Keeps a static handle to the most recently awoken instance; ReloadFont destroys the component,
 * clears the handle and unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;

public class TemplatesOnEnterGame : MonoBehaviour {
  public static TemplatesOnEnterGame instance;

  [SerializeField]
  private Text league;
  [SerializeField]
  private Text tips;
  [SerializeField]
  private Image BGImage;
  [SerializeField]
  private Image Panel;


  void Awake () {
    instance = this;
  }

  public void ReloadFont()
  {
    Destroy(this);
    instance = null;
    Resources.UnloadUnusedAssets();
  }
}
