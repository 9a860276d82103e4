/*
 * Spawns a pooled particle effect wherever a single touch or a mouse press occurs, and sets the
 * global language from saved preferences at Start. The effect prefabs come into static fields
 * through getEffect's asynchronous loads. Each effect is taken from a pool child or instantiated,
 * then moved under DisPlaying. A coroutine watches it until all its particle systems stop, then
 * returns it to the pool that matches its name.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using SG;

public class GlobalClick:MonoBehaviour {

	//反复点击阙值
	private bool disPermit = true;
	private float interval = 0.032f;
	static GameObject Effect_1 = null;
	static GameObject Effect_2 = null;
	GameObject EffectCurrent;

	public static UnityAction getEffect = () => {
		Global.AssetLoadManager.LoadAsset<GameObject>("prefab/effect_click_1","Effect_Click_1",(GameObject obj)=>{
			Effect_1 = obj;
		});

		Global.AssetLoadManager.LoadAsset<GameObject>("prefab/effect_click_2","Effect_Click_2",(GameObject obj)=>{
			Effect_2 = obj;
		});
	};


	Transform EffectPool_1;
	Transform EffectPool_2;
	Transform DisPlaying;
	private void Awake(){
	}
	void Start ()
	{
		// Any saved value other than EN, or no saved value at all, selects CN.
		if (PlayerPrefs.HasKey("LgVersion")) {
			string lgVersion = PlayerPrefs.GetString("LgVersion");
			switch (lgVersion) {
			case "CN":
				Global.lgVersion = Global.LgVersionType.CN;
				break;
			case "EN":
				Global.lgVersion = Global.LgVersionType.EN;
				break;
			default:
				Global.lgVersion = Global.LgVersionType.CN;
				break;
			}
		} else {
			Global.lgVersion = Global.LgVersionType.CN;
		}
		
		EffectPool_1 = transform.FindChild("EffectPool_1");
		EffectPool_2 = transform.FindChild("EffectPool_2");
		DisPlaying = transform.FindChild ("DisPlaying");
		
		EffectCurrent = Effect_1;
	}
	bool isTouching = false;
	Vector3 GlobalPoint = Vector3.zero;
	float timer = 0;
	void Update ()
	{	
		// isTouching lets one held touch spawn only one effect, and it resets on the first frame
		// with neither a single touch nor a press.
		if (Input.touchCount == 1 || Input.GetButtonDown ("Fire1")) {
			if (isTouching) {
				return;
			}
			isTouching = true;
			EffectCurrent = Effect_1;
			if (Input.touchCount == 1) {
				GlobalPoint = new Vector3 (Input.touches[0].position.x, Input.touches[0].position.y, 0);
			}else {
				// With two or more touches, a moving first touch skips the effect, while
				// isTouching stays set.
				if(Input.touchCount != 0) {
					if(Input.touches [0].deltaPosition.magnitude > 0){
						return;
					}
				}
				GlobalPoint = Input.mousePosition;
			}
			
			GetClickEffect(GlobalPoint);
		}else{
			isTouching = false;
		}
	}

	void GetClickEffect(Vector3 point){
		Transform EffectPool = EffectPool_1;
		if(EffectCurrent == Effect_2){
			EffectPool = EffectPool_2;
		}
		var effect = EffectPool.childCount != 0 ? EffectPool.GetChild (0).gameObject : Instantiate (EffectCurrent, point, EffectCurrent.transform.rotation) as GameObject;

		effect.transform.parent = DisPlaying;
		// The screen centre maps to the local origin: a click at (1000, 300) on a 1920x1080 screen
		// lands at (40, -240).
		effect.transform.localPosition = point - new Vector3 (Screen.width/2,Screen.height/2,0);
		// The prefab's name is copied so that MonitorEffectOver can choose the pool by name.
		effect.name = EffectCurrent.name;
		effect.SetActive(true);
		StartCoroutine (MonitorEffectOver (effect));
	}

	private IEnumerator MonitorEffectOver(GameObject GO){
		var particleSystems = GO.GetComponentsInChildren<ParticleSystem>();
		while (true) {
			bool ParticleAllStopped = true;
			foreach (ParticleSystem ps in particleSystems) {
				if (!ps.isStopped) {
					ParticleAllStopped = false;
				}
			}
			if (ParticleAllStopped) {
				// An effect named like Effect_1 returns to pool 1, and any other name goes to pool
				// 2.
				if(GO.name == Effect_1.name){
					GO.transform.parent = EffectPool_1;
				}else{
					GO.transform.parent = EffectPool_2;
				}
				GO.SetActive(false);
				yield break;
			} else {
				// The particle systems are polled once per frame.
				yield return null;
			}
		}
	}
}
