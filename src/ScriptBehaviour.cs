/*
 * Connects a Unity GameObject to a hot-fix script class named after the GameObject. Awake starts
 * ScriptClient if needed, creates or reuses the script object, and resolves which lifecycle and
 * physics callbacks the class defines; the other Unity messages then forward to those cached
 * methods and skip any that were not found. The static OnGlobalUpdate is raised once per frame by
 * whichever instance updates first. The UI helpers wire Button, Toggle, Slider and InputField
 * events to delegates, and OnDestroy runs the script's OnDestroy before click handlers are
 * disabled and the script object is dropped.
 */
#pragma warning disable 612

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ILRuntime.CLR.Method;
using SG;

/// <summary>
/// 脚本父类
/// </summary>
public class ScriptBehaviour: MonoBehaviour
{
	public object _scriptObject;	// 映射的脚本类
	/// <summary>
	/// Awake, Start and OnDestroy are only flagged here and later invoked by name through
	/// CallScriptFunction, while per-frame and physics callbacks are kept as resolved IMethod
	/// handles for CallFunctionFast.
	/// </summary>
	private bool   isNeedAwake = false;
	private bool isNeedStart   = false;
	private bool isNeedOnDestroy    = false;
	private IMethod onTriggerEnter  = null;
	private IMethod onTriggerExit   = null;
	private IMethod onTriggerStay   = null;
	private IMethod onCollisionEnter  = null;
	private IMethod onCollisionExit   = null;
	private IMethod onCollisionStay   = null;
	private IMethod onTriggerEnter2D  = null;
	private IMethod onTriggerExit2D   = null;
	private IMethod onTriggerStay2D   = null;
	private IMethod onCollisionEnter2D  = null;
	private IMethod onCollisionExit2D   = null;
	private IMethod onCollisionStay2D   = null;

    private IMethod update = null;
    private IMethod lateUpdate = null;
    private IMethod fixedUpdate = null;

    /// <summary>
    /// The stripped script class name, assigned only when a script object exists, and passed to
    /// every CallScriptFunction call.
    /// </summary>
    protected string Name;

    /// <summary>
    /// Handlers registered by AddClick; each button listener reads its entry by index at click
    /// time, so entries are nulled, never removed.
    /// </summary>
    private List<System.Action<GameObject>> clickEvents = new List<System.Action<GameObject>>();

    /// <summary>
    /// Shared by all instances and raised with Time.deltaTime at most once per frame.
    /// </summary>
    public static System.Action<float> OnGlobalUpdate;
    private static int frame = 0;

    #region 继承的生命周期函数
    protected virtual void Awake()
    {
        if (!ScriptClient.IsScriptInited)
        {
            ScriptClient.Startup("HotFixCode");
        }

        // The class name is the GameObject name cut at the first space, then at the first '('; for
        // example "LoginPanel(Clone)" gives "LoginPanel" and "Bag Item (1)" gives "Bag". Because
        // name is a prefix of gameObject.name, removing from gameObject.name at an index found in
        // name gives the same result.
        string name = gameObject.name;
        int index = gameObject.name.IndexOf(" ", 0);
        if (index >= 0)
            name = gameObject.name.Remove(index);

        index = name.IndexOf("(", 0);
        if (index >= 0)
            name = gameObject.name.Remove(index);

        // An object assigned before Awake is kept and no new one is created.
        if (_scriptObject == null)
            _scriptObject = ScriptClient.NewObject(name);

        // Without a script object every flag stays false and every handle stays null, so all later
        // callbacks do nothing.
        if (_scriptObject == null)
        {
            DebugConsole.Log("未找到" + gameObject.name + "相应的脚本类");
            return;
        }

        Name = name;

        isNeedAwake = ScriptClient.CheckFunctionExisted(name, awakeName, gameObject);
        isNeedStart = ScriptClient.CheckFunctionExisted(name, startName);
        isNeedOnDestroy = ScriptClient.CheckFunctionExisted(name, onDestroyName);

        update = ScriptClient.GetFunction(name, updateName);
        lateUpdate = ScriptClient.GetFunction(name, lateUpdateName);
        fixedUpdate = ScriptClient.GetFunction(name, fixedUpdateName);

        // Each physics lookup passes a fresh instance of that callback's argument type along with
        // the method name.
        onTriggerEnter = ScriptClient.GetFunction(name, onTriggerEnterName, new Collider());
        onTriggerExit = ScriptClient.GetFunction(name, onTriggerExitName, new Collider());
        onTriggerStay = ScriptClient.GetFunction(name, onTriggerStayName, new Collider());
        onCollisionEnter = ScriptClient.GetFunction(name, onCollisionEnterName, new Collision());
        onCollisionExit = ScriptClient.GetFunction(name, onCollisionExitName, new Collision());
        onCollisionStay = ScriptClient.GetFunction(name, onCollisionStayName, new Collision());

        onTriggerEnter2D = ScriptClient.GetFunction(name, onTriggerEnter2DName, new Collider2D());
        onTriggerExit2D = ScriptClient.GetFunction(name, onTriggerExit2DName, new Collider2D());
        onTriggerStay2D = ScriptClient.GetFunction(name, onTriggerStay2DName, new Collider2D());
        onCollisionEnter2D = ScriptClient.GetFunction(name, onCollisionEnter2DName, new Collision2D());
        onCollisionExit2D = ScriptClient.GetFunction(name, onCollisionExit2DName, new Collision2D());
        onCollisionStay2D = ScriptClient.GetFunction(name, onCollisionStay2DName, new Collision2D());

        if (isNeedAwake)
            CallScriptFunction(awakeName, gameObject);
    }

    protected virtual void Start()
    {
        if (isNeedStart)
        {
            CallScriptFunction(startName);
        }
    }

    /// <summary>
    /// The script's OnDestroy must run before _scriptObject is cleared, since CallScriptFunction
    /// sends it that object.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (isNeedOnDestroy)
        {
            CallScriptFunction(onDestroyName);
        }
        ClearClick();

        // 清空热更脚本对象
        _scriptObject = null;

        // this.name is the full GameObject name, not the stripped Name.
        Global.AssetLoadManager.UnloadUIPanel(this.name);
    }

    protected virtual void Update()
    {
        // Time.frameCount is compared with the static counter, so with many instances only the
        // first Update of a frame raises OnGlobalUpdate.
        if (frame != Time.frameCount)
        {
            frame = Time.frameCount;
            if (OnGlobalUpdate != null)
            {
                OnGlobalUpdate(Time.deltaTime);
            }
        }

        if (update != null)
            ScriptClient.CallFunctionFast(update, _scriptObject, null);
    }

    protected virtual void LateUpdate()
    {
        if (lateUpdate != null)
            ScriptClient.CallFunctionFast(lateUpdate, _scriptObject, null);
    }

    protected virtual void FixedUpdate()
    {
        if (fixedUpdate != null)
            ScriptClient.CallFunctionFast(fixedUpdate, _scriptObject, null);
    }

	protected virtual void OnTriggerEnter( Collider collider )
	{
		if (onTriggerEnter != null)
            ScriptClient.CallFunctionFast(onTriggerEnter, _scriptObject, collider);
    }

	protected virtual void OnTriggerExit( Collider collider )
	{
		if (onTriggerExit != null)
            ScriptClient.CallFunctionFast(onTriggerExit, _scriptObject, collider);
    }

	protected virtual void OnTriggerStay( Collider collider )
	{
		if (onTriggerStay != null)
            ScriptClient.CallFunctionFast(onTriggerStay, _scriptObject, collider);
    }

	protected virtual void OnCollisionEnter( Collision collision )
	{
		if (onCollisionEnter != null)
            ScriptClient.CallFunctionFast(onCollisionEnter, _scriptObject, collision);
    }

	protected virtual void OnCollisionExit( Collision collision )
	{
		if (onCollisionExit != null)
            ScriptClient.CallFunctionFast(onCollisionExit, _scriptObject, collision);
    }

	protected virtual void OnCollisionStay( Collision collision )
	{
		if (onCollisionStay != null)
            ScriptClient.CallFunctionFast(onCollisionStay, _scriptObject, collision);
    }

	protected virtual void OnTriggerEnter2D( Collider2D collider )
	{
		if (onTriggerEnter2D != null)
            ScriptClient.CallFunctionFast(onTriggerEnter2D, _scriptObject, collider);
    }

	protected virtual void OnTriggerExit2D( Collider2D collider )
	{
		if (onTriggerExit2D != null)
            ScriptClient.CallFunctionFast(onTriggerExit2D, _scriptObject, collider);
    }

	protected virtual void OnTriggerStay2D( Collider2D collider )
	{
		if (onTriggerStay2D != null)
            ScriptClient.CallFunctionFast(onTriggerStay2D, _scriptObject, collider);
    }

	protected virtual void OnCollisionEnter2D( Collision2D collision )
	{
		if (onCollisionEnter2D != null)
            ScriptClient.CallFunctionFast(onCollisionEnter2D, _scriptObject, collision);
    }

	protected virtual void OnCollisionExit2D( Collision2D collision )
	{
		if (onCollisionExit2D != null)
            ScriptClient.CallFunctionFast(onCollisionExit2D, _scriptObject, collision);
    }

	protected virtual void OnCollisionStay2D( Collision2D collision )
	{
		if (onCollisionStay2D != null)
            ScriptClient.CallFunctionFast(onCollisionStay2D, _scriptObject, collision);
    }
	#endregion

    #region UI
    /// <summary>
    /// Requires a Button on rGo. Its existing listeners are removed first, so only the latest
    /// handler fires, but every call still appends to clickEvents; two calls capture indices 0 and
    /// 1.
    /// </summary>
    public void AddClick(GameObject rGo, System.Action<GameObject> func)
    {
        {
            if (rGo == null)
            {
                return;
            }
            clickEvents.Add(func);
            int index = clickEvents.Count - 1;
            rGo.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
            rGo.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                // A null entry here means ClearClick has run and the click is ignored.
                if (clickEvents[index] != null)
                    clickEvents[index](rGo);
            });
        }
    }
    /// <summary>
    /// Requires a Toggle on rGo and replaces its listeners; func is captured directly, so
    /// ClearClick does not disable it.
    /// </summary>
    public void AddToggleValueChange(GameObject rGo, System.Action<bool> func)
    {
        if (rGo == null)
        {
            return;
        }
        UnityEngine.UI.Toggle wToggle = rGo.GetComponent<UnityEngine.UI.Toggle>();
        wToggle.onValueChanged.RemoveAllListeners();
        wToggle.onValueChanged.AddListener((isOn) =>
        {
            func(isOn);
        });
    }

    /// <summary>
    /// Requires a Slider on rGo and replaces its listeners; the slider's new value is passed to
    /// func.
    /// </summary>
    public void AddSliderValueChange(GameObject rGo, System.Action<float> func)
    {
        if (rGo == null)
        {
            return;
        }
        UnityEngine.UI.Slider wSlider = rGo.GetComponent<UnityEngine.UI.Slider>();
        wSlider.onValueChanged.RemoveAllListeners();
        wSlider.onValueChanged.AddListener((value) =>
        {
            func(value);
        });
    }

    /// <summary>
    /// Requires an InputField on rGo and replaces its listeners; func gets the GameObject rather
    /// than the new text, so it must read the field itself.
    /// </summary>
    public void AddInputFieldValueChange(GameObject rGo, System.Action<GameObject> func)
    {
        if (rGo == null)
        {
            return;
        }
        UnityEngine.UI.InputField wInputField = rGo.GetComponent<UnityEngine.UI.InputField>();
        wInputField.onValueChanged.RemoveAllListeners();
        wInputField.onValueChanged.AddListener((value) =>
        {
            func(rGo);
        });
    }

    /// <summary>
    /// Nulls the entries recorded in clickEvents; the buttons' listeners call through them, so no
    /// handler given before is reached again.
    /// </summary>
    public void ClearClick()
    {
        // Entries are set to null instead of removed so that indices captured by existing
        // listeners still point to the same slots.
        for (int windex = 0; windex < clickEvents.Count; windex++)
        {
            if (clickEvents[windex] != null)
            {
                clickEvents[windex] = null;
            }

        }

    }
    #endregion

    /// <summary>
    /// Forwards the call by script object, class name and method name; a null object is logged
    /// before ScriptClient.CallFunction is still called.
    /// </summary>
    protected object CallScriptFunction(string rFuncName, params object[] args)
    {
        if (_scriptObject == null)
            DebugConsole.LogError("not have object invoke member function");

        return ScriptClient.CallFunction(_scriptObject, Name, rFuncName, args);
    }

    // 方法名
    private const string awakeName = "Awake";
    private const string startName = "Start";
    private const string updateName = "Update";
    private const string lateUpdateName = "LateUpdate";
    private const string fixedUpdateName = "FixedUpdate";
    private const string onDestroyName = "OnDestroy";

    /// <summary>
    /// These names, and the ones above, must match the method names in the script class, since the
    /// lookups in Awake search by these strings.
    /// </summary>
    private const string onTriggerEnterName = "OnTriggerEnter";
    private const string onTriggerExitName = "OnTriggerExit";
    private const string onTriggerStayName = "OnTriggerStay";
    private const string onCollisionEnterName = "OnCollisionEnter";
    private const string onCollisionExitName = "OnCollisionExit";
    private const string onCollisionStayName = "OnCollisionStay";

    private const string onTriggerEnter2DName = "OnTriggerEnter2D";
    private const string onTriggerExit2DName = "OnTriggerExit2D";
    private const string onTriggerStay2DName = "OnTriggerStay2D";
    private const string onCollisionEnter2DName = "OnCollisionEnter2D";
    private const string onCollisionExit2DName = "OnCollisionExit2D";
    private const string onCollisionStay2DName = "OnCollisionStay2D";

    private void OnApplicationQuit()
    {
        // Gets the CombatManager instance from its static GetInstance, then calls its Clear
        // method; this runs for every ScriptBehaviour that receives the quit message.
        ScriptClient.CallFunction(ScriptClient.CallStaticFunction("CombatManager", "GetInstance"), "CombatManager", "Clear");
    }
}

#pragma warning restore 612
