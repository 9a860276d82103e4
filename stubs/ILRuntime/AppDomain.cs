// Stand-in for ILRuntime's AppDomain (the IL interpreter cannot be had here): runs the script
// assembly through plain .NET reflection, one load context per AppDomain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using Mono.Cecil.Cil;

namespace ILRuntime.Runtime.Enviorment
{
    public class AppDomain
    {
        readonly AssemblyLoadContext context = new AssemblyLoadContext(null);
        readonly HashSet<Assembly> assemblies = new HashSet<Assembly>();
        readonly Dictionary<Type, IType> types = new Dictionary<Type, IType>();
        readonly Dictionary<Type, CrossBindingAdaptor> adaptors = new Dictionary<Type, CrossBindingAdaptor>();
        readonly ConditionalWeakTable<object, ILTypeInstance> instances = new ConditionalWeakTable<object, ILTypeInstance>();

        public DelegateManager DelegateManager { get; } = new DelegateManager();

        public void LoadAssembly(Stream dll)
        {
            LoadAssembly(dll, null, null);
        }

        /// <summary>The runtime reads the portable pdb itself, so the provider is not used.</summary>
        public void LoadAssembly(Stream dll, Stream pdb, ISymbolReaderProvider provider)
        {
            // The assembly runs as ordinary .NET code in this load context rather than being
            // interpreted as under ILRuntime, so script types are real CLR types and script
            // delegates are plain CLR delegates.
            Assembly assembly = context.LoadFromStream(dll, pdb);
            assemblies.Add(assembly);
            UnityEngine.Debug.Log("ILRuntime: loaded " + assembly.GetName().Name + (pdb == null ? "" : " with symbols"));
        }

        /// <summary>Script types by full name first, then CLR types; null when unknown.</summary>
        public IType GetType(string fullName)
        {
            foreach (Assembly a in assemblies)
            {
                Type t = a.GetType(fullName);
                if (t != null)
                    return GetType(t);
            }
            return GetType(Type.GetType(fullName));
        }

        public IType GetType(Type type)
        {
            if (type == null)
                return null;
            if (!types.TryGetValue(type, out IType t))
            {
                // Arrays of script types become CLRType here, because IsScript rejects any type
                // with an element type; under ILRuntime an array of a script type is itself an
                // ILType.
                t = IsScript(type) ? new ILType(this, type) : new CLRType(this, type);
                types[type] = t;
            }
            return t;
        }

        /// <summary>A new script object of the named type, wrapped; null when it is no script type.</summary>
        public object Instantiate(string typeName, object[] args = null)
        {
            if (!(GetType(typeName) is ILType t))
                return null;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance
                | BindingFlags.DoNotWrapExceptions;
            return Wrap(Activator.CreateInstance(TypeUtil.Raw(t), flags, null, Unwrap(args), null));
        }

        public object Invoke(IMethod m, object instance, params object[] args)
        {
            MethodInfo info = ((ReflectedMethod)m).Info;
            // DoNotWrapExceptions lets an exception from script code surface exactly as thrown,
            // whereas ILRuntime reports it as an ILRuntimeException carrying the interpreted stack
            // trace.
            object r = info.Invoke(Unwrap(instance), BindingFlags.DoNotWrapExceptions, null, Unwrap(args), null);
            return IsScriptObject(r) ? Wrap(r) : r;
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            adaptors[adaptor.BaseCLRType] = adaptor;
        }

        internal bool IsScript(Type t)
        {
            return !t.HasElementType && assemblies.Contains(t.Assembly);
        }

        bool IsScriptObject(object o)
        {
            return o != null && !(o is Enum) && IsScript(o.GetType());
        }

        internal ILTypeInstance Wrap(object o)
        {
            return instances.GetValue(o, k => new ILTypeInstance(this, (ILType)GetType(k.GetType()), k));
        }

        internal object Out(object o)
        {
            return IsScriptObject(o) ? Wrap(o).CLRInstance : o;
        }

        internal object Unwrap(object o)
        {
            if (o is ILTypeInstance i)
                return i.Instance;
            if (o is CrossBindingAdaptorType a)
                return a.ILInstance.Instance;
            return o;
        }

        object[] Unwrap(object[] args)
        {
            return args == null ? null : args.Select(Unwrap).ToArray();
        }

        internal object CreateCLRInstance(ILTypeInstance i)
        {
            Type t = TypeUtil.Raw(i.Type);
            CrossBindingAdaptor a = adaptors.Values.FirstOrDefault(x => x.BaseCLRType.IsAssignableFrom(t));
            return a == null ? i : a.CreateCLRInstance(this, i);
        }
    }

    /// <summary>Records the delegate types and convertors the host registers.</summary>
    public class DelegateManager
    {
        readonly HashSet<Type> delegates = new HashSet<Type>();
        readonly Dictionary<Type, Func<Delegate, Delegate>> convertors = new Dictionary<Type, Func<Delegate, Delegate>>();

        public IReadOnlyCollection<Type> RegisteredDelegates => delegates;

        /// <summary>Convertors by target delegate type; a later one for the same type replaces the first.</summary>
        public IReadOnlyDictionary<Type, Func<Delegate, Delegate>> Convertors => convertors;

        /// <summary>
        /// These methods only add the type to a set, whereas ILRuntime builds an adapter that a
        /// script method needs before it can become a delegate of that type.
        /// </summary>
        public void RegisterMethodDelegate() => delegates.Add(typeof(Action));
        public void RegisterMethodDelegate<T1>() => delegates.Add(typeof(Action<T1>));
        public void RegisterMethodDelegate<T1, T2>() => delegates.Add(typeof(Action<T1, T2>));
        public void RegisterMethodDelegate<T1, T2, T3>() => delegates.Add(typeof(Action<T1, T2, T3>));
        public void RegisterMethodDelegate<T1, T2, T3, T4>() => delegates.Add(typeof(Action<T1, T2, T3, T4>));
        public void RegisterFunctionDelegate<TResult>() => delegates.Add(typeof(Func<TResult>));
        public void RegisterFunctionDelegate<T1, TResult>() => delegates.Add(typeof(Func<T1, TResult>));
        public void RegisterFunctionDelegate<T1, T2, TResult>() => delegates.Add(typeof(Func<T1, T2, TResult>));
        public void RegisterFunctionDelegate<T1, T2, T3, TResult>() => delegates.Add(typeof(Func<T1, T2, T3, TResult>));

        public void RegisterDelegateConvertor<T>(Func<Delegate, Delegate> convertor)
        {
            convertors[typeof(T)] = convertor;
        }
    }

    public abstract class CrossBindingAdaptor
    {
        public abstract Type BaseCLRType { get; }
        public abstract Type AdaptorType { get; }
        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    public interface CrossBindingAdaptorType
    {
        ILTypeInstance ILInstance { get; }
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    /// <summary>One per script object; CLRInstance is the registered adaptor's object, else this.</summary>
    public class ILTypeInstance
    {
        readonly ILRuntime.Runtime.Enviorment.AppDomain domain;
        object clrInstance;
        internal readonly object Instance;

        internal ILTypeInstance(ILRuntime.Runtime.Enviorment.AppDomain domain, ILType type, object instance)
        {
            this.domain = domain;
            Type = type;
            Instance = instance;
        }

        public ILType Type { get; }

        public object CLRInstance => clrInstance ??= domain.CreateCLRInstance(this);
    }
}

namespace ILRuntime.Runtime.Generated
{
    /// <summary>The binding generator's output; this stand-in calls through reflection and binds nothing.</summary>
    public static class CLRBindings
    {
        public static void Initialize(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
        }
    }
}
