/*
 * Static helpers for Unity UI: opening panels, showing dialog boxes and tips, and running DOTween
 * or coroutine animations on transforms and canvas renderers. CreateUI takes a panel from the
 * PanelManager cache or loads it through the asset loader, then normalises and parents the new
 * instance. The list animations switch a parent's layout group on for one frame so positions
 * settle, switch it off while tweens move the items, and switch it back on in the last tween's
 * completion. EjectIn, EjecOut and their Stop methods share the static curTt and curCallBack
 * fields, so only one eject animation is tracked at a time. The fade helpers start one
 * AlphaValueSet task per CanvasRenderer through Global.TaskManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using SG;

/// <summary>
/// A MonoBehaviour whose members are all static, so callers use it without an instance.
/// </summary>
public class UIUtil : MonoBehaviour
{
	/// <summary>
	/// Holds the prefab template that LoadNavigationBar loads asynchronously; GetNavigationBar
	/// clones it, so it stays null until that load's callback has run.
	/// </summary>
	public static GameObject navigationBarObj = null;
	public static GameObject navigationBarObjNew;
	/// <summary>
	/// Set to the most recent instance created by CreateUI under the name "CityPanel", from either
	/// the cached path or the loaded path.
	/// </summary>
	public static GameObject m_kCityPanel;
	/// <summary>
	/// 创建一个Prefab的实体在parent当下, 这个实体命名为pfbName
	/// </summary>
	/// <param name="pfbName">Pfb name.</param>
	/// <param name="parent">Parent.</param>
	public static void CreateUI(string pfbName, Transform parent, Action<GameObject> func)
	{
		// Runs the same setup on both creation paths. It is defined before the lookup because the
		// loaded path calls it later, from the asset loader's callback.
		Action<UnityEngine.GameObject> panelInitAction = (go) =>
		{
			if (go == null)
				return;
			go.name = pfbName;
			go.layer = LayerMask.NameToLayer("UI");
			go.transform.SetParent(parent);
			// A panel whose anchors stretch over the whole parent (min 0,0 and max 1,1) gets zero
			// offsets so it fills the parent exactly. Other anchor setups keep their prefab
			// offsets.
			if (go.GetComponent<RectTransform>().anchorMax == Vector2.one && go.GetComponent<RectTransform>().anchorMin == Vector2.zero)
			{
				go.GetComponent<RectTransform>().offsetMax = Vector3.zero;
				go.GetComponent<RectTransform>().offsetMin = Vector3.zero;
			}

			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;

			go.AddComponent<ScriptBehaviour>();
			// The panel is left inactive. Activating it is left to the caller or to func.
			go.SetActive(false);
			if (func != null)
			{
				// func runs at the end of the frame rather than straight away, so it sees the
				// panel after this frame's setup and parenting are done.
				Util.DelayCallForEndOfFrame(() =>
				{
					func(go);
				});
			}

			if (pfbName == "CityPanel") 
			{
				m_kCityPanel = go;
			}
		};

		 // A cached panel is cloned rather than used directly, and its cache entry is then
		 // dropped, so the next call with the same name goes through the asset loader.
		 UnityEngine.GameObject rGameObject = TSingleton<PanelManager>.Instance.GetCachedPanel(pfbName);
		if (rGameObject)
		{
			UnityEngine.GameObject tmpGameObject = GameObject.Instantiate(rGameObject);
			panelInitAction(tmpGameObject);
			TSingleton<PanelManager>.Instance.RemoveCachePanel(pfbName);
			if (pfbName == "CityPanel") 
			{
				m_kCityPanel = tmpGameObject;
			}
		}
		else {
			// The load is asynchronous. On this path CreateUI returns before the panel exists, and
			// func and m_kCityPanel are only set once the loader calls back.
			Global.AssetLoadManager.LoadUIPanel (pfbName,
				(prefab) => {
					UnityEngine.GameObject tmpGameObject = GameObject.Instantiate (prefab);
					panelInitAction (tmpGameObject);
					if (pfbName == "CityPanel") 
					{
						m_kCityPanel = tmpGameObject;
					}
				});
		}
	}


	//===============================================================================================================================
	//弹出确认（是／否）提示框, 回调函式
	public static void ShowDialogbox(string content, Action confirmFunc, bool rLetManualHide = true)
	{
		// Each dialog takes a fresh box from the "DialogBoxTemplate" template. The only action is
		// the confirm entry, which plays a sound before calling confirmFunc.
		DialogBox box = DialogBox.Template("DialogBoxTemplate");
		DialogActions rActionConfirm = new DialogActions()
		{
			{"确认#t_10036", ()=>{
					Global.SoundManager.Play("UI_Press_OK");
					confirmFunc();
					return true;
				}
			},
		};

		box.Show(rActionConfirm, content, null, true, rLetManualHide, false);
	}

	public static void ShowCode(string content, Action confirmFunc)
	{
		DialogBox rInstance = DialogBox.Template("DialogBoxTemplate");
		// Same shape as the single-button ShowDialogbox, but with a different label and sound, and
		// manual hide is always passed as true.
		DialogActions rActionConfirm = new DialogActions()
		{
			{"重新输入#t_100152", ()=>{
					Global.SoundManager.Play("UI_Press");
					confirmFunc();
					return true;
				}
			},
		};
		rInstance.Show(rActionConfirm, content, null, true, true, false);
	}

	//弹出取消确认提示框，回调函式
	public static void ShowDialogbox(string content, Action confirmFunc, Action cancelFunc, bool rLetManualHide = true)
	{
		DialogBox box = DialogBox.Template("DialogBoxTemplate");
		// The two entries each play their own sound and call either confirmFunc or cancelFunc.
		// Both delegates are invoked without a null check, so each must be non-null.
		DialogActions rActionConfirm = new DialogActions()
		{
			{"确认#t_10036", ()=>{
					Global.SoundManager.Play("UI_Press_OK");
					confirmFunc();
					return true;
				}
			},
			{"取消#t_20172", ()=>{
					Global.SoundManager.Play("UI_Press_Cross");
					cancelFunc();
					return true;
				}
			}
		};

		box.Show(rActionConfirm, content, null, true, rLetManualHide, false);
	}

	public static IEnumerator ShowNewTips(string content)
	{
		// Any tip on screen is hidden first, and the 0.2 second wait lets that hide take effect
		// before the tip-style dialog box is shown.
		HideTips();
		yield return new WaitForSeconds(0.2f);
		DialogBox box = DialogBox.Template("DialogBoxTemplate");
		box.Show(null,
			content,
			showMaskEntry: true,
			manualHide: true,
			showTips: true);
	}

	public static void ShowTips(string content)
	{
		TipsMessage.OnMsg(content);
	}

	public static void HideTips()
	{
		TipsMessage.HideTipsRightNow();
	}

	/// <summary>
	/// 清除缓存在内存的UI（清除UI栈和弹出框栈），在场景发生切换时候调用
	/// </summary>
	public static void ClearUICache()
	{
		// Both the popup cache and the panel stack are cleared, so panels opened before this call
		// cannot be returned to through the stack.
		Global.PopupsManager.ClearCache();
		Global.PanelManager.ClearStack();
	}

	public static void LoadNavigationBar()
	{
		Global.AssetLoadManager.LoadAsset<GameObject> ("ui/NavigationBar", "NavigationBar",
			(obj) => {
				navigationBarObj = obj;
			});
	}

	public static GameObject GetNavigationBar()
	{
		// Clones the loaded template. If LoadNavigationBar's callback has not run yet,
		// navigationBarObj is still null.
		return GameObject.Instantiate(navigationBarObj);
	}

	public static GameObject GetNavigationBarNew()
	{
		// Clones whatever navigationBarObj New holds; nothing in this class assigns that field.
		return GameObject.Instantiate(navigationBarObjNew);
	}

	//====================================================================================================
	/// <summary>
	/// 列表从X轴向左边飞入，须Vertical Layout Group组件，带回调
	/// </summary>
	/// <param name="TargetList">Target list.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="parent">Parent.如果没有VerticalLayoutGroup,或想临时禁用VerticalLayoutGroup，则必须传入parent</param>
	/// <param name="time">Time.</param>
	/// <param name="distance">Distance.飞行距离是父物体的倍数</param>
	/// <param name="interval">Interval.飞行间隔</param>
	public static IEnumerator ListFlayIn(List<Transform> TargetList, Action callback = null, Transform parent = null,
										 float time = 0.32f, float distance = 2, float interval = 0.04f)
	{

		//激活 相关layout组件（VerticalLayoutGroup/GridLayoutGroup），并强制刷新一帧。
		if (parent != null)
		{
			if (parent.GetComponent<GridLayoutGroup>() != null)
			{
				parent.GetComponent<GridLayoutGroup>().enabled = true;
			}
			if (parent.GetComponent<VerticalLayoutGroup>() != null)
			{
				parent.GetComponent<VerticalLayoutGroup>().enabled = true;
			}

			// Each item is activated so the layout can place it during the yielded frame. Its
			// first child stays hidden, which keeps the visible content out of sight until that
			// item's turn.
			for (int i = 0; i < TargetList.Count; i++)
			{ //为了强制刷新一帧，必须先启用GameObject
				TargetList[i].gameObject.SetActive(true);
				TargetList[i].GetChild(0).gameObject.SetActive(false);
			}
			yield return null;

			if (parent.GetComponent<GridLayoutGroup>() != null)
			{
				parent.GetComponent<GridLayoutGroup>().enabled = false;
			}
			if (parent.GetComponent<VerticalLayoutGroup>() != null)
			{
				parent.GetComponent<VerticalLayoutGroup>().enabled = false;
			}
		}

		// Items start one after another, interval seconds apart. With 5 items and the default 0.04
		// s, the last one starts about 0.2 s after the first and lands 0.32 s later.
		for (int i = 0; i < TargetList.Count; i++)
		{
			Transform child = TargetList[i];
			// From() makes the tween start at this offset X and end at the position the layout
			// just gave the item. For example, x 0, width 300 and distance 2 give a start of 600
			// that moves back to 0, so items enter from the right.
			float tempV = child.localPosition.x + child.GetComponent<RectTransform>().rect.width * distance;
			Vector2 tempPoint = new Vector2(tempV, child.localPosition.y);

			yield return new WaitForSeconds(interval);

			child.gameObject.SetActive(true);
			child.GetChild(0).gameObject.SetActive(true);
			// Buttons stay non-interactable while the items fly. They are re-enabled in the last
			// item's completion.
			if (child.GetChild(0).GetComponent<Button>() != null)
			{
				child.GetChild(0).GetComponent<Button>().interactable = false;
			}


			// All tweens share one duration and the last item starts last, so its completion marks
			// the end of the whole list. That is why layout restore, buttons and the callback are
			// tied to it alone.
			if (i != TargetList.Count - 1)
			{
				child.DOLocalMoveX(tempPoint.x, time).From().SetEase(Ease.Linear);
			}
			else
			{
				child.DOLocalMoveX(tempPoint.x, time).From().SetEase(Ease.Linear).OnComplete(() =>
				{  //回调放在最后一个Transform动作结束时
				   //重新启用layout 组件
					if (parent != null)
					{
						if (parent.GetComponent<GridLayoutGroup>() != null)
						{
							parent.GetComponent<GridLayoutGroup>().enabled = true;
						}
						if (parent.GetComponent<VerticalLayoutGroup>() != null)
						{
							parent.GetComponent<VerticalLayoutGroup>().enabled = true;
						}
					}

					for (int j = 0; j < TargetList.Count; j++)
					{
						if (TargetList[j].GetChild(0).GetComponent<Button>() != null)
						{
							TargetList[j].GetChild(0).GetComponent<Button>().interactable = true;
						}
					}
					//执行外部回调
					if (callback != null)
					{
						callback();
						callback = null;
					}
				});
			}
		}
	}

	/// <summary>
	/// 列表从X轴向右边飞出，须Vertical Layout Group组件，带回调
	/// </summary>
	/// <param name="TargetList">Target list.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="parent">Parent.如果没有VerticalLayoutGroup,或想临时禁用VerticalLayoutGroup，则必须传入parent</param>
	/// <param name="time">Time.</param>
	/// <param name="distance">Distance.飞行距离是父物体的倍数</param>
	/// <param name="interval">Interval.飞行间隔</param>
	public static IEnumerator ListFlayOut(List<Transform> TargetList, Action callback = null, Transform parent = null, float time = 0.32f, float distance = 2, float interval = 0.04f)
	{

		//激活 相关layout组件（VerticalLayoutGroup/GridLayoutGroup），并强制刷新一帧。
		if (parent != null)
		{
			// This requires a layout group (Grid or Vertical) on parent.
			parent.GetComponent<LayoutGroup>().enabled = true;
			for (int i = 0; i < TargetList.Count; i++)
			{ //为了强制刷新一帧，必须先启用GameObject
				// Unlike ListFlayIn, only the first child is activated here. The items themselves
				// must already be active for the layout pass to place them.
				TargetList[i].GetChild(0).gameObject.SetActive(true);

			}
			yield return null;
			parent.GetComponent<LayoutGroup>().enabled = false;

		}

		for (int i = 0; i < TargetList.Count; i++)
		{
			Transform child = TargetList[i];
			// Subtracting moves each item toward negative X. For example, x 0, width 300 and
			// distance 2 end at -600. There is no From(), so the items leave from where they are.
			float tempV = child.localPosition.x - child.GetComponent<RectTransform>().rect.width * distance;
			Vector2 tempPoint = new Vector2(tempV, child.localPosition.y);

			yield return new WaitForSeconds(interval);
			if (i != TargetList.Count - 1)
			{
				child.DOLocalMoveX(tempPoint.x, time).SetEase(Ease.Linear);
			}
			else
			{
				child.DOLocalMoveX(tempPoint.x, time).SetEase(Ease.Linear).OnComplete(() =>
				{  //回调放在最后一个Transform动作结束时
				   //重新启用layout 组件
					if (parent != null)
					{
						parent.GetComponent<LayoutGroup>().enabled = true;
						// After the layout is restored, each item's first child is hidden, so the
						// list returns to its slots with no visible content. Without a parent, the
						// children stay visible at their off-screen positions.
						for (int j = 0; j < TargetList.Count; j++)
						{
							TargetList[j].GetChild(0).gameObject.SetActive(false);

						}
					}
					//执行外部回调
					if (callback != null)
					{
						callback();
						callback = null;
					}
				});
			}
		}
	}


	/// <summary>
	/// 列表清空之前,让ove往右飞，其它往上移，重新布局，清空Child
	/// </summary>
	/// <param name="TargetNumber">Target number.目标在要移除的Transfoem在TargetList的位置</param>
	/// <param name="callback">Callback.</param>
	/// <param name="parent">Parent.如果没有VerticalLayoutGroup,或想临时禁用VerticalLayoutGroup，则必须传入parent</param>
	/// <param name="time">Time.</param>
	/// <param name="distance">Distance.飞行距离是父物体的倍数</param>
	public static void ClearChild_FlayOut(List<Transform> TargetList, int TargetNumber, Action callback = null, Transform parent = null,
										  float time = 0.32f, float distance = 2)
	{

		//禁用parent 的layout 组件
		if (parent != null)
		{
			// This requires a layout group (Grid or Vertical) on parent. It is off during the move
			// so the tweens are not overridden.
			parent.GetComponent<LayoutGroup>().enabled = false;
		}

		// One pass handles both moves: the item at TargetNumber slides out along X, and every
		// later item moves up into the slot of the item before it.
		for (int i = 0; i < TargetList.Count; i++)
		{
			if (i == TargetNumber)
			{
				Transform child = TargetList[i];
				// Subtracting the width times distance moves the removed item toward negative X;
				// with width 300 and distance 2 it travels 600 units.
				float tempV = child.localPosition.x - child.GetComponent<RectTransform>().rect.width * distance;

				child.DOLocalMoveX(tempV, time).SetEase(Ease.Linear).OnComplete(() =>
				{  //回调放在被移除的Transform动作结束时
					// The removed item goes to the end of the sibling order before the layout is
					// re-enabled, so the relayout places it last.
					child.SetAsLastSibling();  //将Transform设置为最后一个子物体

					//重启layout组件
					if (parent != null)
					{
						parent.GetComponent<LayoutGroup>().enabled = true;
					}
					//执行外部回调
					if (callback != null)
					{
						callback();
						callback = null;
					}
				});
			}
			// The Y targets are read when each tween is created, before anything has moved. For
			// TargetNumber 1 in a list of 4, item 2 goes to item 1's Y and item 3 goes to item 2's
			// Y, and item 0 stays put. An index outside the list starts no tweens and never calls
			// callback.
			if (i >= TargetNumber && i < TargetList.Count-1)
			{
				int j = i + 1;
				TargetList[j].DOLocalMoveY(TargetList[i].localPosition.y, time).SetEase(Ease.Linear);
			}
		}
	}

	/// <summary>
	/// 列表从Y轴向上边飞入，须Vertical Layout Group组件，带回调
	/// </summary>
	/// <param name="TargetList">Target list.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="parent">Parent.如果没有VerticalLayoutGroup,或想临时禁用VerticalLayoutGroup，则必须传入parent</param>
	/// <param name="time">Time.</param>
	/// <param name="distance">Distance.飞行距离是父物体的倍数</param>
	/// <param name="interval">Interval.飞行间隔</param>
	public static IEnumerator ListFlayIn2Up(List<Transform> TargetList, bool SetEnabled, Action callback = null, Transform parent = null,
										 float time = 0.32f, float distance = 4, float interval = 0.04f)
	{

		//激活 相关layout组件（VerticalLayoutGroup/GridLayoutGroup），并强制刷新一帧。
		if (parent != null)
		{
			// SetEnabled decides whether the layout group is toggled at all. When it is false,
			// parent still triggers the activation pass.
			if (SetEnabled)
			{
				parent.GetComponent<LayoutGroup>().enabled = true;
			}

			for (int i = 0; i < TargetList.Count; i++)
			{ //为了强制刷新一帧，必须先启用GameObject
				TargetList[i].gameObject.SetActive(true);
				TargetList[i].GetChild(0).gameObject.SetActive(false);
			}
			yield return null;
			if (SetEnabled)
			{
				parent.GetComponent<LayoutGroup>().enabled = false;
			}

		}

		for (int i = 0; i < TargetList.Count; i++)
		{
			Transform child = TargetList[i];

			// The start is below the item by height times distance. With height 50 and the default
			// distance 4, an item at y 0 rises from -200 to 0.
			float tempV = child.localPosition.y - child.GetComponent<RectTransform>().rect.height * distance;
			Vector2 tempPoint = new Vector2(child.localPosition.x, tempV);

			yield return new WaitForSeconds(interval);

			child.gameObject.SetActive(true);
			child.GetChild(0).gameObject.SetActive(true);
			if (child.GetChild(0).GetComponent<Button>() != null)
			{
				child.GetChild(0).GetComponent<Button>().interactable = false;
			}


			if (i != TargetList.Count - 1)
			{
				child.DOLocalMoveY(tempPoint.y, time).From().SetEase(Ease.Linear);
			}
			else
			{
				child.DOLocalMoveY(tempPoint.y, time).From().SetEase(Ease.Linear).OnComplete(() =>
				{  //回调放在最后一个Transform动作结束时
				   //重新启用layout 组件
					if (parent != null)
					{
						if (SetEnabled)
						{
							parent.GetComponent<LayoutGroup>().enabled = true;
						}
					}

					for (int j = 0; j < TargetList.Count; j++)
					{
						if (TargetList[j].GetChild(0).GetComponent<Button>() != null)
						{
							TargetList[j].GetChild(0).GetComponent<Button>().interactable = true;
						}
					}
					//执行外部回调
					if (callback != null)
					{
						callback();
						callback = null;
					}
				});
			}
		}
	}

	/// <summary>
	/// 传入Transform列表 执行动画，控制是否执行回调
	/// <param name="TargetList">Target list.</param>
	/// <param name="isHide">When set to <c>true</c> is hide.</param>
	/// <param name="time">Time.</param>
	/// <param name="inteerval">Inteerval.</param>
	/// <param name="TaskList">Task list.任务管理器，可选</param>
	/// <param name="callback">Callback.回调，可选</param>
	public static IEnumerator ForDIsplayOrHide(List<Transform> TargetList, bool isHide = false, float time = 0.35f,
											   float inteerval = 0.1f, List<TaskManager.Task> TaskList = null, Action callback = null)
	{
		yield return new WaitForFixedUpdate();
		// A null entry stops the whole loop, not just that entry, so later items are neither faded
		// nor activated.
		foreach (Transform child in TargetList)
		{
			if (child == null)
				break;
			// Inactive descendants are included, so renderers under hidden objects also get their
			// alpha set.
			CanvasRenderer[] canvasRe = child.GetComponentsInChildren<CanvasRenderer>(true);
			foreach (CanvasRenderer cr in canvasRe)
			{

				{
					if (isHide == true)
					{
						// When hiding, every renderer under the child fades from 1 to 0, and each
						// of those fades deactivates the child when it finishes. The first
						// renderer to finish hides the whole child.
						cr.SetAlpha(1);
						//自动管理任务
						Global.TaskManager.StartTask(
							UIUtil.AlphaValueSet(cr, 1, 0, time, () =>
							{
								child.gameObject.SetActive(false);
							}), false);
					}
					else
					{
						cr.SetAlpha(0);
						//自动管理任务
						Global.TaskManager.StartTask(
							UIUtil.AlphaValueSet(cr, 0, 1, time, callback), true, TaskList);
					}
				}
			}

			// The child is activated after its renderers are set to alpha 0, so it does not flash
			// at full opacity before the fade starts.
			if (isHide == false)
			{
				child.gameObject.SetActive(true);
			}

			yield return new WaitForSeconds(inteerval);
		}
	}


	/// <summary>
	/// 设置fadein出的列表的隐藏
	/// </summary>
	/// <param name="TargetList">Target list.</param>
	public static void SetForHide(List<Transform> TargetList)
	{
		// Each entry and every descendant under it is deactivated. The children are copied into a
		// list first because the recursive overload takes a list.
		foreach (Transform child in TargetList)
		{
            child.gameObject.SetActive(false);
            if (child.childCount != 0)
			{
				List<Transform> childTran = new List<Transform>();
				foreach (Transform grandChild in child)
				{
					childTran.Add(grandChild);
				}
				SetForHide(childTran);
			}
		}
	}
    /// <summary>
    /// 设置fadein出的列表的隐藏
    /// </summary>
    /// <param name="TargetParent">Target parent.</param>
    public static void SetForHide(Transform TargetParent)
    {
        // Only the children and deeper descendants are deactivated. TargetParent itself stays
        // active.
        foreach (Transform child in TargetParent)
        {
            child.gameObject.SetActive(false);
            if (child.childCount != 0)
            {
                List<Transform> childTran = new List<Transform>();
                foreach (Transform grandChild in child)
                {
                    childTran.Add(grandChild);
                }
                SetForHide(childTran);
            }
        }
    }
    //==================================================================================================================
    /// <summary>
    /// 弹出效果显示Transfom所指向的物体，CallBack是回调方法.player ignore时的速度
    /// </summary>
    /// <param name="Tt">Tt.</param>
    /// <param name="callback">Callback.</param>
    public static void EjectIn(Transform Tt, Action callback = null)
	{
		Tt.gameObject.SetActive(true);
		// Starts slightly small at 0.9 and then settles through overshoots: 1.05, 0.98, 1.01 and
		// 0.999, then 1.
		Tt.localScale = new Vector2(0.9f, 0.9f);

        // Storing the target and callback lets StopEjectInRightNow end this animation early.
        // Starting EjecOut afterwards overwrites them, because both use the same fields.
        curTt = Tt;
        curCallBack = callback;
        float numsTimes = 0.06f;

		Tt.DOScale(new Vector2(1.05f, 1.05f), numsTimes).OnComplete(
			() =>
			{
				Tt.DOScale(new Vector2(0.98f, 0.98f), numsTimes).OnComplete(
				() =>
				{
					Tt.DOScale(new Vector2(1.01f, 1.01f), numsTimes).OnComplete(
					() =>
					{
						Tt.DOScale(new Vector2(0.999f, 0.999f), numsTimes).OnComplete(
						() =>
						{
							// callback runs as the final 0.06 s tween to scale one starts, not
							// when it ends. That is after four 0.06 s steps, about 0.24 s in, out
							// of a total of about 0.3 s.
							Tt.DOScale(Vector3.one, numsTimes);
							if (callback != null)
							{
								callback();
								callback = null;
							}
							curTt = null;
							curCallBack = null;
						});
					});
				});
			});

	}

    /// <summary>
    /// Shared by both eject animations and their Stop methods. They are cleared when an animation
    /// finishes, so a later Stop call does nothing.
    /// </summary>
    private static Transform curTt;
    private static Action curCallBack;

    public static void StopEjectInRightNow()
    {
        if (curTt!=null)
        {
            // Killing the tweens stops the completion chain, so the callback runs only from here.
            // The eject-in ends at scale one.
            curTt.DOKill();
            curTt.localScale = Vector3.one;
        }

        // The stored callback runs even when no transform is tracked, and it is cleared so it
        // cannot run again from the completion chain.
        if (curCallBack!=null)
        {
            curCallBack();
            curCallBack = null;
        }
    }

	/// <summary>
	/// 弹出效果隐藏Transfom所指向的物体，CallBack是回调方法
	/// </summary>
	/// <param name="Tt">Tt.</param>
	/// <param name="callback">Callback.</param>
	public static void EjecOut(Transform Tt, Action callback = null)
	{

		// The shrink to 0.5 uses InBack easing, which dips briefly above the current scale before
		// collapsing over 0.12 s.
		float numsTimes = 0.12f;
		curTt = Tt;
		curCallBack = callback;
		Tt.DOScale(new Vector2(0.5f, 0.5f), numsTimes).SetEase(Ease.InBack).OnComplete(
			() =>
			{
				Tt.gameObject.SetActive(false);
				// After hiding, the scale is reset to one so the next EjectIn or show does not
				// start from a shrunken scale.
				Tt.localScale = Vector2.one;
				if (callback != null)
				{
					callback();
					callback = null;
				}
                curTt = null;
                curCallBack = null;
			});

	}

    public static void StopEjecOutRightNow()
    {
        if (curTt != null)
        {
            // Killing the tweens stops the completion chain, so the callback runs only here. Here
            // the object is hidden and left at scale zero, not one.
            curTt.DOKill();
            curTt.gameObject.SetActive(false);
            curTt.localScale = Vector3.zero;
        }

        if (curCallBack != null)
        {
            curCallBack();
            curCallBack = null;
        }

        curTt = null;
        curCallBack = null;
    }


    /// <summary>
    /// 通过坐标位置平移飞入、飞出指定UI对象。
    /// </summary>
    /// <param name="Tt">平移目标</param>
    /// <param name="WasPoint">平移目标原位置坐标</param>
    /// <param name="flayType">飞行方向，1为上；2为下；3为左；4为右</param>
    /// <param name="isIn">是否飞入</param>
    /// <param name="callback">回调</param>
    /// <param name="distance">飞行距离是父物体的倍数</param>
    /// <param name="time">飞行速度</param>
    public static void Flay_InOrOut(Transform Tt, Vector2 WasPoint, int flayType = 1, bool isIn = true,
									Action callback = null, float distance = 1, float time = 0.32f)
	{
		float tempDistance;
		Vector2 tempPoint;
		// The offset is measured from the current localPosition, not from WasPoint. For example,
		// type 4 with width 200 and distance 1 puts the offset point 200 units to the right.
		switch (flayType)
		{
			case 1:  //上
				tempDistance = Tt.GetComponent<RectTransform>().rect.height * distance;
				tempPoint = new Vector2(Tt.localPosition.x, Tt.localPosition.y + tempDistance);
				break;
			case 2: //下
				tempDistance = Tt.GetComponent<RectTransform>().rect.height * distance;
				tempPoint = new Vector2(Tt.localPosition.x, Tt.localPosition.y - tempDistance);
				break;
			case 3: //左
				tempDistance = Tt.GetComponent<RectTransform>().rect.width * distance;
				tempPoint = new Vector2(Tt.localPosition.x - tempDistance, Tt.localPosition.y);
				break;
			case 4: //右
				tempDistance = Tt.GetComponent<RectTransform>().rect.width * distance;
				tempPoint = new Vector2(Tt.localPosition.x + tempDistance, Tt.localPosition.y);
				break;
			default:
				tempDistance = 0;
				// For an unknown flayType the offset point is the local origin, so the object
				// still tweens to or from 0,0.
				tempPoint = Vector2.zero;
				Debug.LogWarning("flayType范围超出！无法正常飞入飞出: " + Tt.name);
				break;
		}


		if (isIn == true)
		{
			Tt.localPosition = WasPoint;
			Tt.gameObject.SetActive(true);

			// The object is placed at WasPoint and made visible, and From() then moves it in from
			// the offset point to WasPoint.
			Tt.DOLocalMove(tempPoint, time).From().OnComplete(() =>
			{  //回调放在动作结束时
				if (callback != null)
				{
					callback();
					callback = null;
				}
			});
		}
		else
		{
			Tt.DOLocalMove(tempPoint, time).OnComplete(() =>
			{  //回调放在动作结束时
				Tt.gameObject.SetActive(false);
				// After flying out, the object is hidden and put back at WasPoint, so a later
				// fly-in starts from its resting place.
				Tt.localPosition = WasPoint;
				if (callback != null)
				{
					callback();
					callback = null;
				}
			});

		}

	}

	//给一个文本框的文本从初始值飞到目标值的动画，可用回调
	public static IEnumerator TextAni(Text Tt, float targetValue, Action callback = null)
	{
		//targetValue:目标值
		int currentValue = Convert.ToInt32(Tt.text);

		//计算浮动的步长
		float baseValue = targetValue - currentValue;
		// Each frame adds 2.5 percent of the starting gap, rounded up. From 0 to 1000 the step is
		// 25, so it takes 40 frames; a gap of 10 gives a step of 0.25, rounded up to 1 per frame.
		float stepValue = baseValue / 100 * 2.5f;

		while (true)
		{
			yield return null;
			currentValue += (int)Math.Ceiling(stepValue);
			Tt.text = currentValue.ToString();
			// The loop ends only once the shown value reaches or passes the target. The text is
			// then set to the exact target so rounding never leaves an overshoot on screen.
			if (Convert.ToInt32(Tt.text) >= targetValue)
			{
				Tt.text = targetValue.ToString();
				if (callback != null)
				{
					callback();
					callback = null;
				}
				yield break;
			}
		}
	}

	public static Material[] SetSoftClipFactors(Transform content, Vector2 softArgs, Vector2 direction, float depth = 1, float force = 1)
	{
		return null;
	}

	/// <summary>
	/// materisls must hold at least two entries: index 0 is applied to every Image and index 1 to
	/// every Text under target. A null array makes the coroutine end at once.
	/// </summary>
	public static IEnumerator SetSoftClipping(Transform target, Material[] materisls)
	{
		if(materisls != null)
		{
			Image[] imageArray = target.GetComponentsInChildren<Image>();
			Text[] textArray = target.GetComponentsInChildren<Text>();

			// The components are gathered first, and the materials are assigned only after one
			// frame has passed.
			yield return null;

			for (int i = 0; i < textArray.Length; i++)
			{
				// A material is only assigned when it differs from the one already set.
				if (textArray[i].material != materisls[1])
				{
					textArray[i].material = materisls[1];
				}
			}

			for (int i = 0; i < imageArray.Length; i++)
			{
				if (imageArray[i].material != materisls[0])
				{
					imageArray[i].material = materisls[0];
				}
			}

			yield return null;
		}
	}

	//==================================================================================================================

	/// <summary>
	/// 列表天向右侧飞入动画
	/// </summary>
	/// <returns>The flay in.</returns>
	/// <param name="TargetList">Target list.</param>
	/// <param name="callback">Callback.</param
	/// <param name="callback">Callback.</param
	/// <param name="callbackOnStart">Callback.</param
	/// <param name="time">Time.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="interval">Interval.</param>
	public static IEnumerator AnimationRightIn(List<Transform> TargetList, Action callback = null, Action callbackOnStart = null, float time = 0.24f, float distance = 2, float interval = 0.02f)
	{
		// Each item's current X is stored as its end point. The queue hands these out in the same
		// order as the list, so every tween goes back to its own item's start.
		Queue<float> ends = new Queue<float>();
		foreach (Transform child in TargetList)
		{
			ends.Enqueue(child.localPosition.x);
			// Moves each item right to anchored X times distance plus its width. For example, an
			// anchored X of 100, distance 2 and width 300 give 500, while an item at 0 moves out
			// by exactly its width.
			child.GetComponent<RectTransform>().anchoredPosition = new Vector2(
			child.GetComponent<RectTransform>().anchoredPosition.x * distance + child.GetComponent<RectTransform>().rect.width,
			child.GetComponent<RectTransform>().anchoredPosition.y);
		}
		foreach (Transform child in TargetList)
		{
			// Each item is activated only when its tween starts. callback and callbackOnStart run
			// once per item, not once for the list.
			child.DOLocalMoveX(ends.Dequeue(), time).SetEase(Ease.Linear).OnStart(() =>
				{
					child.gameObject.SetActive(true);
					if (callbackOnStart != null)
					{
						callbackOnStart();
					}
				}).OnComplete(()=>{
					if(callback != null){
						callback();
					}
				});
			yield return new WaitForSeconds(interval);
		}
	}

	/// <summary>
	/// 动态改变目标物体的位置，达到右入的效果.改变幅度：distance* rect.width
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="time">Time.</param>
	/// <param name="distance">Distance.</param>
	public static void OneItemAnimationRightIn(Transform target, Action callback = null, Action callbackOnStart = null, float time = 0.24f, float distance = 2)
	{
		RectTransform Rt = target.GetComponent<RectTransform>();
		//添加起始点
		float temp = Rt.anchoredPosition.x * distance + Rt.rect.width;
		Rt.anchoredPosition = new Vector2(temp, Rt.anchoredPosition.y);
		target.DOLocalMoveX(0, time).SetEase(Ease.Linear).OnStart(() =>
		{
			target.gameObject.SetActive(true);
            if (callbackOnStart != null)
            {
                callbackOnStart();
            }
		}).OnComplete(() =>
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// 透明度缓动
	/// </summary>
	/// <returns>The start to end.</returns>
	/// <param name="target">Target.</param>
	/// <param name="startAlpha">Start alpha.</param>
	/// <param name="endAlpha">End alpha.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="inteerval">Inteerval.</param>
	/// <param name="callBack">Call back.</param>
	public static IEnumerator AlphaStartToEnd(List<GameObject> targetGo, 
		float startAlpha, float endAlpha, float duration = 0.5f, float inteerval = 0.1f, Action callBack = null)
	{
		yield return new WaitForFixedUpdate();
		//缓动执行函数
		for (int i = 0; i < targetGo.Count; i++)
		{
			if (targetGo[i] == null)
				break;
			// Inactive descendants are included. A null entry stops the loop, so later objects are
			// skipped.
			CanvasRenderer[] canvasRe = targetGo[i].GetComponentsInChildren<CanvasRenderer>(true);

			//渐变执行体
			for (int j = 0; j < canvasRe.Length; j++)
			{
				//设置初始的alpha
				canvasRe[j].SetAlpha(startAlpha);
				CanvasRenderer cr = canvasRe[j];
				// callBack goes to every renderer's fade, so it runs once per renderer across all
				// objects, not once at the end.
				Global.TaskManager.StartTask(AlphaValueSet(cr, startAlpha, endAlpha, duration, callBack), true, null);

			}
			//如果alpha扩大，则提前激活
			if (startAlpha == 0)
			{
				targetGo[i].SetActive(true);
			}
			yield return new WaitForSeconds(inteerval);
		}
	}

	public static IEnumerator AlphaValueSet(CanvasRenderer target, float startAlpha, float endAlpha, float duration, Action callBack = null)
	{
		//alpha渐变根据线性算法
		float alpha = startAlpha;
		float time = 0f;
		// time holds progress from 0 to 1, and each step adds Time.deltaTime divided by duration.
		// With duration 0.5, progress grows by twice deltaTime each step.
		float speed = 1 / duration;

		while (time <= 1)
		{
			time += Time.deltaTime * speed;
			// Mathf.Lerp clamps its factor to 0..1, so the last step, where progress passes 1,
			// sets exactly endAlpha.
			alpha = Mathf.Lerp(startAlpha, endAlpha, time);
			if (target != null)
			{
				target.SetAlpha(alpha);
			}
			else
			{
				// If the renderer is destroyed mid-fade, the loop stops, but callBack still runs
				// after it.
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		if (callBack != null)
		{
			callBack();
		}
	}
}
