/*
 * Loads a script assembly into a shared ILRuntime AppDomain and offers static helpers to create
 * script objects and to find and call script methods. Startup must run before any other member: it
 * reads the assembly bytes (and symbols when Global.IsNeedPDB is set), loads them, registers the
 * delegate signatures and converters that script code passes to engine APIs, initializes the
 * generated CLR bindings and sets IsScriptInited last. The other helpers read the static appDomain
 * and namespaceName set there; GetType and NewObject turn short names into full names, GetFunction
 * resolves a method from the runtime types of its arguments, and the Call methods invoke it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using System.IO;
using System.Reflection;
using SG;

public class ScriptClient
{
    /// <summary>
    /// Shared interpreter domain; it stays null until Startup assigns it, so every helper below
    /// depends on Startup having run.
    /// </summary>
    public static ILRuntime.Runtime.Enviorment.AppDomain appDomain;

    public static bool IsScriptInited { get; set; }

    /// <summary>
    /// Prefix added to short type names, for example "Game." after Startup("Game").
    /// </summary>
    static string namespaceName;

    private ScriptClient()
    {
        IsScriptInited = false;
    }

    /// <summary>
    /// IsScriptInited is set only on the last line, so an exception while reading or loading leaves
    /// it false.
    /// </summary>
    public static void Startup(string dllName)
    {
        namespaceName = dllName + ".";
        appDomain = new ILRuntime.Runtime.Enviorment.AppDomain();

        byte[] dllbuffer;

        // In the editor the assembly is read from the raw resources folder, e.g. "Game" gives
        // RawResourcesPath + "Code/Game.dll.bytes"; elsewhere FileUtil reads "Game/Game.dll".
        if (Application.isEditor)
            dllbuffer = System.IO.File.ReadAllBytes(AppPlatform.RawResourcesPath + "Code/" + dllName + ".dll.bytes");
        else
        {
            dllbuffer = FileUtil.ReadFileWithByte(string.Format("{0}/{0}.dll", dllName));
        }


        System.IO.MemoryStream dllStream = new MemoryStream(dllbuffer);

        if (Global.IsNeedPDB)
        {
            byte[] pdbbuffer;

            if (Application.isEditor)
            {
                pdbbuffer = System.IO.File.ReadAllBytes(AppPlatform.RawResourcesPath + "Code/" + dllName + ".pdb.bytes");
            }
            else
            {
                pdbbuffer = FileUtil.ReadFileWithByte(string.Format("{0}/{0}.pdb", dllName));
            }
            MemoryStream pdbStream = new MemoryStream(pdbbuffer);
            // Loading with a PDB stream and the Cecil PDB reader lets the interpreter use the
            // debug symbols alongside the assembly.
            appDomain.LoadAssembly(dllStream, pdbStream, new Mono.Cecil.Pdb.PdbReaderProvider());
        }
        else
        {
            appDomain.LoadAssembly(dllStream);
        }
        // Registrations from here on must follow LoadAssembly, because they configure the domain
        // that now holds the script types.
        appDomain.RegisterCrossBindingAdaptor(new IExtensibleAdaptor());
        // Each RegisterMethodDelegate or RegisterFunctionDelegate declares an Action or Func
        // signature that script code may hand to native code.
        appDomain.DelegateManager.RegisterMethodDelegate<LYNet.RecvData>();
        appDomain.DelegateManager.RegisterFunctionDelegate<System.Boolean>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.UInt16, LitJson.JsonData>();
        // A converter wraps the script's Action<ushort, JsonData> in a UnityAction with the same
        // parameters, so it can be passed where Unity expects that delegate type.
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<System.UInt16, LitJson.JsonData>>((act) =>
        {
            return new UnityEngine.Events.UnityAction<System.UInt16, LitJson.JsonData>((arg0, arg1) =>
            {
                ((System.Action<System.UInt16, LitJson.JsonData>)act)(arg0, arg1);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<UnityEngine.GameObject>>((act) =>
        {
            return new UnityEngine.Events.UnityAction<UnityEngine.GameObject>((arg0) =>
            {
                ((System.Action<UnityEngine.GameObject>)act)(arg0);
            });
        });
        appDomain.DelegateManager.RegisterFunctionDelegate<System.String, System.Int32, System.Char, System.Char>();
        // The Func<string, int, char, char> registered just above matches
        // InputField.OnValidateInput, so script code can supply the validation callback and its
        // returned char is passed back.
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.UI.InputField.OnValidateInput>((act) =>
        {
            return new UnityEngine.UI.InputField.OnValidateInput((arg0, arg1, arg2) =>
            {
                return ((Func<System.String, System.Int32, System.Char, System.Char>)act)(arg0, arg1, arg2);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<LYNet.TcpObject>();
        appDomain.DelegateManager.RegisterFunctionDelegate<System.Byte[]>();
        appDomain.DelegateManager.RegisterDelegateConvertor<System.Func<System.Byte[]>>((action) =>
        {
            return new System.Func<System.Byte[]>(() =>
            {
                return ((Func<System.Byte[]>)action)();
            });
        });
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction>((action) =>
        {
            return new UnityEngine.Events.UnityAction(() =>
            {
                ((Action)action)();
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Sprite>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject, UnityEngine.EventSystems.PointerEventData>();
        appDomain.DelegateManager.RegisterFunctionDelegate<IExtensibleAdaptor.Adaptor, IExtensibleAdaptor.Adaptor, System.Int32>();
        // Lets script comparison functions over adaptor instances be used as Comparison<T>, for
        // example when sorting a list of them.
        appDomain.DelegateManager.RegisterDelegateConvertor<System.Comparison<IExtensibleAdaptor.Adaptor>>((action) =>
        {
            return new System.Comparison<IExtensibleAdaptor.Adaptor>((arg0, arg1) =>
            {
                return ((Func<IExtensibleAdaptor.Adaptor, IExtensibleAdaptor.Adaptor, System.Int32>)action)(arg0, arg1);
            });
        });
        appDomain.DelegateManager.RegisterDelegateConvertor<DG.Tweening.TweenCallback>((action) =>
        {
            return new DG.Tweening.TweenCallback(() =>
            {
                ((Action)action)();
            });
        });
        appDomain.DelegateManager.RegisterFunctionDelegate<ILTypeInstance, ILTypeInstance, System.Int32>();
        appDomain.DelegateManager.RegisterDelegateConvertor<System.Comparison<ILTypeInstance>>((action) =>
        {
            return new System.Comparison<ILTypeInstance>((arg0, arg1) =>
            {
                return ((Func<ILTypeInstance, ILTypeInstance, System.Int32>)action)(arg0, arg1);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<float>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<float>>((act) =>
        {
            return new UnityEngine.Events.UnityAction<float>((obj0) =>
            {
                ((System.Action<float>)act)(obj0);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<PrefabPoolAgent>();
        appDomain.DelegateManager.RegisterMethodDelegate<bool>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<float>>((act) =>
        {
            return new UnityEngine.Events.UnityAction<float>((obj0) =>
            {
                ((Action<float>)act)(obj0);
            });
        });
        appDomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<UInt32, ILTypeInstance>, ILTypeInstance>();
        appDomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<UInt32, ILTypeInstance>, UInt32>();
        appDomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<UInt32, UInt32>, UInt32>();
        appDomain.DelegateManager.RegisterFunctionDelegate<UnityEngine.GameObject, UnityEngine.GameObject>();
        appDomain.DelegateManager.RegisterFunctionDelegate<float>();
        // Getter and setter converters let script lambdas drive a float tween through
        // DOGetter<float> and DOSetter<float>.
        appDomain.DelegateManager.RegisterDelegateConvertor<DG.Tweening.Core.DOGetter<float>>((act) =>
        {
            return new DG.Tweening.Core.DOGetter<float>(() =>
            {
                return ((Func<System.Single>)act)();
            });
        });
        appDomain.DelegateManager.RegisterDelegateConvertor<DG.Tweening.Core.DOSetter<float>>((act) =>
        {
            return new DG.Tweening.Core.DOSetter<float>((pNewValue) =>
            {
                ((Action<float>)act)(pNewValue);
            });
        });
        appDomain.DelegateManager.RegisterDelegateConvertor<LocalNotificationSDK.Handler>((act) =>
        {
            return new LocalNotificationSDK.Handler(() =>
            {
                ((Action)act)();
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Vector3[], System.Boolean>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.RenderTexture>();
        appDomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<uint, uint>, System.Collections.Generic.KeyValuePair<uint, uint>, int>();
        // Generated CLR bindings are initialized after all delegate registrations, as the last
        // setup step on the domain.
        ILRuntime.Runtime.Generated.CLRBindings.Initialize(appDomain);

        // Turns on BuglyAgent debug mode and its exception handler once the script domain is
        // ready.
        BuglyAgent.ConfigDebugMode(true);
        BuglyAgent.EnableExceptionHandler();

        IsScriptInited = true;
    }

    public void Shutdown()
    {
    }

    /// <summary>
    /// Builds the parameter list used for overload lookup from each argument's runtime type, so a
    /// derived-type argument matches a parameter of that derived type. Every argument must be
    /// non-null, because GetType is called on it. No arguments give an empty list, which selects a
    /// parameterless overload.
    /// </summary>
    public static List<IType> MatchParamList(params object[] args)
    {
        if (args.Length > 0)
        {
            IType[] types = new IType[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                types[i] = appDomain.GetType(args[i].GetType());
            }
            return new List<IType>(types);
        }
        return new List<IType>();
    }

    /// <summary>
    /// "(Clone)" is stripped so Unity instance names can be used, and names containing "LYNet." or
    /// "System." are kept as written. With namespaceName "Game.", "Hero(Clone)" becomes
    /// "Game.Hero".
    /// </summary>
    public static object NewObject(string typeName, params object[] args)
    {

        string fullName = typeName.Replace("(Clone)", string.Empty);
        if (!fullName.Contains("LYNet.") && !fullName.Contains("System."))
            fullName = namespaceName + fullName;
        return appDomain.Instantiate(fullName, args);
    }

    public static IType GetType(string typeName)
    {
        string fullName = typeName.Replace("(Clone)", string.Empty);
        // "DataTableUtil" is also left without the prefix here, but only when typeName equals it
        // exactly, before any "(Clone)" removal.
        if (!typeName.Equals("DataTableUtil") && !fullName.Contains("LYNet.") && !fullName.Contains("System."))
            fullName = namespaceName + fullName;

        IType type = appDomain.GetType(fullName);

        // A failed lookup is logged and null is returned, so callers must check the result.
        if (type == null)
            Debug.LogError("Get CLRType failed, check full type name:>" + fullName);
        return type;
    }

    /// <summary>
    /// Returns null when the type cannot be found, after both GetType and this method log an error;
    /// the method itself can also be null when no overload matches the argument types.
    /// </summary>
    public static IMethod GetFunction(string typeName, string funcName, params object[] args)
    {
        IType type = GetType(typeName);
        if (type == null)
        {
            Debug.LogError("Get Type failed, check full type name:>" + typeName);
            return null;
        }
        IMethod method = type.GetMethod(funcName, MatchParamList(args), null, null);
        return method;
    }

    /// <summary>
    /// Used to probe for an optional script method, for example MethodExists-style checks before
    /// calling; args must be non-null, as with MatchParamList.
    /// </summary>
    public static bool CheckFunctionExisted(string typeName, string funcName, params object[] args)
    {
        IMethod method = GetFunction(typeName, funcName, args);
        if (method != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks up the method again on every call; for repeated calls, resolving once with GetFunction
    /// and using CallFunctionFast avoids that cost.
    /// </summary>
    public static object CallFunction(object obj, string typeName, string funcName, params object[] args)
    {
        IMethod method = GetFunction(typeName, funcName, args);
        return appDomain.Invoke(method, obj, args);
    }

    /// <summary>
    /// Passes a null instance to Invoke, so the resolved method is expected to be static.
    /// </summary>
    public static object CallStaticFunction(string typeName, string funcName, params object[] args)
    {
        IMethod method = GetFunction(typeName, funcName, args);
        return appDomain.Invoke(method, null, args);
    }

    /// <summary>
    /// Skips name and overload resolution; the caller supplies an IMethod resolved earlier,
    /// typically cached from GetFunction.
    /// </summary>
    public static object CallFunctionFast(IMethod method, object obj, params object[] args)
    {
        return appDomain.Invoke(method, obj, args);
    }

    /// <summary>
    /// Static counterpart of CallFunctionFast, invoking the cached method with a null instance.
    /// </summary>
    public static object CallStaticFunctionFast(IMethod method, params object[] args)
    {
        return appDomain.Invoke(method, null, args);
    }
}
