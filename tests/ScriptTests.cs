/*
 * Checks how ScriptBehaviour passes engine lifecycle, physics and UI events to the script class
 * named after its GameObject, and how ScriptClient creates script objects, calls methods and
 * converts delegates. Each test first starts the TestScripts domain and initializes
 * GameController. Most assertions read Debug.Logs, where the script Hero writes one
 * "Hero."-prefixed line per callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using ILRuntime.Runtime.Intepreter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScriptTests : EngineTest
{
    public ScriptTests()
    {
        ScriptClient.Startup("TestScripts");
        GameController.Instance.Initialize(() => { });
    }

    /// <summary>
    /// Substring(11) strips "[Log] " (6 characters) plus "Hero." (5), leaving just the callback
    /// text.
    /// </summary>
    static string Hero() => string.Join(",", Debug.Logs.Where(l => l.StartsWith("[Log] Hero.")).Select(l => l.Substring(11)));

    static void NoErrors() => Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("[Error]"));

    [Fact]
    public void HeroScriptWakesStartsAndUpdates()
    {
        new GameObject("Hero").AddComponent<ScriptBehaviour>();
        EngineLoop.Frame();

        // Awake runs when the component is added; the first frame then gives Start, Update and
        // LateUpdate, with no FixedUpdate.
        Assert.Equal("Awake Hero,Start,Update,LateUpdate", Hero());
    }

    [Theory]
    [InlineData("Hero(Clone)")]
    [InlineData("Hero (1)")]
    public void LifecycleReachesScriptWhateverTheObjectSuffix(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ScriptBehaviour>();
        EngineLoop.Frames(2);
        Object.Destroy(go);
        EngineLoop.Frame();

        // Two frames plus the destroy frame: every frame after the first ends with FixedUpdate,
        // and in the destroy frame Update and LateUpdate still run before OnDestroy.
        Assert.Equal("Awake " + name + ",Start,Update,LateUpdate,FixedUpdate,Update,LateUpdate,FixedUpdate,Update,LateUpdate,OnDestroy", Hero());
        NoErrors();
    }

    [Fact]
    public void PhysicsMessagesReachScript()
    {
        GameObject go = new GameObject("Hero");
        go.AddComponent<ScriptBehaviour>();
        go.SendMessage("OnTriggerEnter", new Collider());
        go.SendMessage("OnCollisionEnter", new Collision());
        go.SendMessage("OnTriggerEnter2D", new Collider2D());
        go.SendMessage("OnCollisionEnter2D", new Collision2D());
        // Hero has no OnTriggerExit, so this message adds nothing to the log, and NoErrors shows
        // it is not treated as an error.
        go.SendMessage("OnTriggerExit", new Collider());

        Assert.Equal("Awake Hero,Hit Collider,Hit Collision,Hit Collider2D,Hit Collision2D", Hero());
        NoErrors();
    }

    [Fact]
    public void GlobalUpdateFiresOncePerFrame()
    {
        var dts = new List<float>();
        // OnGlobalUpdate is static, so three behaviours still produce one call per frame carrying
        // that frame's delta time.
        ScriptBehaviour.OnGlobalUpdate = dts.Add;
        for (int i = 0; i < 3; i++)
            new GameObject("Hero").AddComponent<ScriptBehaviour>();
        EngineLoop.Frame(0.5f);
        EngineLoop.Frame(0.25f);
        // The handler is cleared because the static field would otherwise outlive this test.
        ScriptBehaviour.OnGlobalUpdate = null;

        Assert.Equal(new[] { 0.5f, 0.25f }, dts);
    }

    [Fact]
    public void UiHandlersReplaceAndHandOnValues()
    {
        ScriptBehaviour sb = new GameObject("Hero").AddComponent<ScriptBehaviour>();
        var got = new List<object>();
        Button b = new GameObject("Btn").AddComponent<Button>();
        // The second AddClick on the same button replaces the first, so "old" never appears, and a
        // null target is ignored without throwing.
        sb.AddClick(b.gameObject, g => got.Add("old"));
        sb.AddClick(b.gameObject, g => got.Add(g));
        sb.AddClick(null, g => got.Add("null"));
        b.onClick.Invoke();
        Toggle t = new GameObject("T").AddComponent<Toggle>();
        sb.AddToggleValueChange(t.gameObject, v => got.Add(v));
        t.isOn = true;
        Slider s = new GameObject("S").AddComponent<Slider>();
        sb.AddSliderValueChange(s.gameObject, v => got.Add(v));
        s.value = 0.5f;
        InputField f = new GameObject("F").AddComponent<InputField>();
        sb.AddInputFieldValueChange(f.gameObject, g => got.Add(g));
        f.text = "abc";

        // Toggle and slider handlers receive the new value, while the input field handler receives
        // its GameObject, not the text.
        Assert.Equal(new object[] { b.gameObject, true, 0.5f, f.gameObject }, got);
        sb.ClearClick();
        b.onClick.Invoke();
        Assert.Equal(4, got.Count);
    }

    [Fact]
    public void EveryConvertorGivesItsKeyTypeAndCallsThrough()
    {
        // For each registered convertor, an expression-tree lambda with the key delegate's
        // parameter and return types counts its calls and returns the default. The convertor must
        // yield an instance of the key type, and one DynamicInvoke must reach the lambda exactly
        // once.
        foreach (var pair in ScriptClient.appDomain.DelegateManager.Convertors)
        {
            MethodInfo invoke = pair.Key.GetMethod("Invoke");
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var calls = new StrongBox<int>();
            System.Type shape = Expression.GetDelegateType(ps.Select(p => p.Type).Append(invoke.ReturnType).ToArray());
            Expression body = Expression.Block(Expression.PostIncrementAssign(Expression.Field(Expression.Constant(calls), "Value")), Expression.Default(invoke.ReturnType));
            System.Delegate converted = pair.Value(Expression.Lambda(shape, body, ps).Compile());

            Assert.IsType(pair.Key, converted);
            // Value-type parameters get a default instance and reference types get null.
            converted.DynamicInvoke(ps.Select(p => p.Type.IsValueType ? System.Activator.CreateInstance(p.Type) : null).ToArray());
            Assert.Equal(1, calls.Value);
        }
    }

    [Fact]
    public void ObjectWithoutScriptClassOnlyLogs()
    {
        // No script class matches "Nobody"; awake, frames, a physics message and destroy must only
        // produce a log line naming the object, and no error.
        GameObject go = new GameObject("Nobody (2)");
        go.AddComponent<ScriptBehaviour>();
        EngineLoop.Frame();
        go.SendMessage("OnTriggerEnter", new Collider());
        Object.Destroy(go);
        EngineLoop.Frame();

        Assert.Contains("[Log] 未找到Nobody (2)相应的脚本类", Debug.Logs);
        NoErrors();
    }

    [Fact]
    public void QuitClearsCombatManager()
    {
        new GameObject("Hero").AddComponent<ScriptBehaviour>();
        // Quitting reaches the script-side CombatManager and calls its Clear.
        Application.Quit();

        Assert.Contains("[Log] CombatManager.Clear", Debug.Logs);
        NoErrors();
    }

    /// <summary>
    /// Short names, with "(Clone)" removed, get the "TestScripts." prefix; names already beginning
    /// with it are kept whole.
    /// </summary>
    [Theory]
    [InlineData("Calc", "TestScripts.Calc")]
    [InlineData("Calc(Clone)", "TestScripts.Calc")]
    [InlineData("TestScripts.LYNet.HeroMsg", "TestScripts.LYNet.HeroMsg")]
    [InlineData("TestScripts.HeroSystem.Unit", "TestScripts.HeroSystem.Unit")]
    public void NewObjectPrefixesOnlyShortNames(string name, string full)
    {
        Assert.Equal(full, ((ILTypeInstance)ScriptClient.NewObject(name)).Type.FullName);
    }

    [Fact]
    public void CallsMatchOverloadsAndReturnResults()
    {
        // Calc is built with n = 5, so F(2) gives "int7". GetFunction with sample argument 0 picks
        // the int overload, and calling it with 1 gives "int6".
        object c = ScriptClient.NewObject("Calc", 5);

        Assert.Equal("int7", ScriptClient.CallFunction(c, "Calc", "F", 2));
        Assert.Equal("strx", ScriptClient.CallFunction(c, "Calc", "F", "x"));
        Assert.Equal(8, ScriptClient.CallStaticFunction("Calc", "Twice", 4));
        Assert.Equal("int6", ScriptClient.CallFunctionFast(ScriptClient.GetFunction("Calc", "F", 0), c, 1));
        // The overload lookup matches argument types: a string finds F(string), while a float or
        // no arguments match no F.
        Assert.True(ScriptClient.CheckFunctionExisted("Calc", "F", "s"));
        Assert.False(ScriptClient.CheckFunctionExisted("Calc", "F", 1f));
        Assert.False(ScriptClient.CheckFunctionExisted("Calc", "F"));
        // Script classes implementing IExtensible get the IExtensibleAdaptor wrapper as their CLR
        // instance.
        Assert.IsType<IExtensibleAdaptor.Adaptor>(((ILTypeInstance)ScriptClient.NewObject("TestScripts.LYNet.HeroMsg")).CLRInstance);
        NoErrors();

        Assert.Null(ScriptClient.GetType("Nobody"));
        Assert.Null(ScriptClient.GetFunction("Nobody", "F"));
        // GetType logs the prefixed name and GetFunction logs the name as given.
        Assert.Contains("[Error] Get CLRType failed, check full type name:>TestScripts.Nobody", Debug.Logs);
        Assert.Contains("[Error] Get Type failed, check full type name:>Nobody", Debug.Logs);
    }
}
