/*
 * Plays scrolling marquee messages one at a time on a pooled panel under Global.MessageCanvas,
 * keeping all of its state in static fields. RollMessage shows the panel, measures the text and
 * starts a DOTween sequence that slides the content across the panel a given number of times.
 * Calls made while a message rolls are queued instead. When the sequence completes, CompleteRoll
 * starts the next queued message or returns the panel to the template cache.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using SG;

public class LeagueMessage : MonoBehaviour, ITemplatable {
	public static UITemplates<LeagueMessage> Templates = new UITemplates<LeagueMessage>(null);

	private bool isTemplate = true;

	public bool IsTemplate {
		get {
			return isTemplate;
		}

		set {
			isTemplate = value;
		}
	}

	public string TemplateName { get; set; }

	private static string key = "LeagueMsgTemplate";

	private static LeagueMessage layer = null;//---------单例模式创建指针对象


	private static Transform Panel;
	private static Transform contentGroup;
	private static RectTransform contentGroupRect;
	private static Text marqueeContent;


	private static Queue<KeyValuePair<string, int>> msgQueue = new Queue<KeyValuePair<string, int>>();

	private static int playNum;

	public static Action onUpdateHorseLampDesc = () => {
	};
	public static bool updateHorseLampDesc = false;

	public static void RollMessage(string msg, int runNum)
	{
		// While a message rolls, new ones only queue, each with its own loop count.
		if (isRoll) {
			msgQueue.Enqueue(new KeyValuePair<string, int>(msg, runNum));
			return;
		}

		Show ();//显示界面

		isRoll = true;
		playNum = runNum;
		contentGroupRect = contentGroup.GetComponent<RectTransform>();
		RectTransform panelRect = Panel.GetComponent<RectTransform> ();
		Vector2 maskSize = panelRect.sizeDelta;

		float mWidth = maskSize.x;

		marqueeContent.text = msg;
		width = marqueeContent.preferredWidth;

		// With a mask centred on zero, the text starts just past the right edge and ends just past
		// the left. For a 600-wide mask and 200-wide text, firstPosX is 400 and moveDis is -400.
		firstPosX = (width + mWidth) / 2f;

		moveDis = firstPosX - (width + mWidth);

		contentGroupRect.anchoredPosition = new Vector2(firstPosX, 0f);
		RollAnimation ();
	}


	static float width;
	static float firstPosX;
	static float moveDis;
	static bool isRoll = false;

	static void RollAnimation()
	{
		var seq = DOTween.Sequence ();
		// The duration is the travel distance divided by 100, so 100 units per second: 800 units
		// take 8 seconds.
		Tweener firstMove = contentGroupRect.DOLocalMoveX (moveDis, (2f * firstPosX) / 100f).SetEase (Ease.Linear);

		seq.Append (firstMove);
		seq.AppendInterval (1f);
		// Each loop restarts from the start position after a one-second pause, and OnComplete
		// fires only after all playNum loops.
		seq.SetLoops (playNum, LoopType.Restart);
		seq.OnComplete (CompleteRoll);
	}
	public static string msgKey;
	public static List<string> marqueePars;

	static void CompleteRoll()
	{
		isRoll = false;
		if(msgQueue.Count > 0)
		{
			var msg = msgQueue.Dequeue();
			RollMessage(msg.Key, msg.Value);
		}
		else{
			updateHorseLampDesc = false;
			Hide ();
		}
	}

	static void Show()
	{
		// Show does nothing while the panel is visible. Otherwise it reuses or duplicates the
		// template and looks up each child only while its cached field is null.
		if (layer != null && layer.gameObject.activeInHierarchy) {
			return;
		}

		if (layer == null) {
			layer = Templates.GetDuplicate(key);
		}
		layer.transform.SetParent (Global.MessageCanvas, false);
		layer.gameObject.SetActive (true);
		RectTransform rect = layer.GetComponent<RectTransform> ();
		// A zero sizeDelta makes the panel exactly fill its anchor area.
		rect.sizeDelta = new Vector2 (0, 0);

		if(Panel == null)
		{
			Panel = Util.FindChild(rect.gameObject, "Panel");
		}

		if(contentGroup == null)
		{
			contentGroup = Util.FindChild(Panel.gameObject, "contentGroup");
		}
		
		if(marqueeContent == null)
		{
			marqueeContent = Util.Get<Text>(Panel.gameObject, "marqueeContent");
		}
	}

	static void Hide()
	{
		// layer is not cleared, so the next Show reuses this instance rather than duplicating the
		// template again.
		Templates.ReturnCache(layer);
	}
}
