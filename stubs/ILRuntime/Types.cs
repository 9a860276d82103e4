// Stand-in for ILRuntime's type system (ILRuntime cannot be had here): script (ILType) and host
// (CLRType) types and their methods, seen through .NET reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Reflection;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.CLR.Method
{
    public interface IMethod
    {
        string Name { get; }
        int ParameterCount { get; }
    }

    /// <summary>
    /// One class stands for both script and host methods, where ILRuntime uses ILMethod and
    /// CLRMethod, so code that tests for either of those types finds neither here.
    /// </summary>
    sealed class ReflectedMethod : IMethod
    {
        internal readonly MethodInfo Info;

        internal ReflectedMethod(MethodInfo info)
        {
            Info = info;
        }

        public string Name => Info.Name;
        public int ParameterCount => Info.GetParameters().Length;
    }
}

namespace ILRuntime.CLR.TypeSystem
{
    public interface IType
    {
        string Name { get; }
        string FullName { get; }
        Type ReflectionType { get; }
        /// <summary>Parameter name and type for each generic argument; null when not generic.</summary>
        KeyValuePair<string, IType>[] GenericArguments { get; }
        IMethod GetMethod(string name, int paramCount, bool declaredOnly = false);
        IMethod GetMethod(string name, List<IType> param, IType[] genericArguments, IType returnType = null, bool declaredOnly = false);
    }

    public class CLRType : IType
    {
        readonly AppDomain domain;
        readonly Type type;
        KeyValuePair<string, IType>[] generics;

        internal CLRType(AppDomain domain, Type type)
        {
            this.domain = domain;
            this.type = type;
        }

        public string Name => type.Name;
        public string FullName => type.FullName ?? type.Name;
        public Type ReflectionType => type;
        public KeyValuePair<string, IType>[] GenericArguments => generics ??= TypeUtil.Generics(domain, type);

        public IMethod GetMethod(string name, int paramCount, bool declaredOnly = false)
            => TypeUtil.Find(type, name, paramCount, declaredOnly);

        public IMethod GetMethod(string name, List<IType> param, IType[] genericArguments, IType returnType = null, bool declaredOnly = false)
            => TypeUtil.Find(type, name, param, genericArguments, returnType, declaredOnly);
    }

    public class ILType : IType
    {
        readonly AppDomain domain;
        readonly Type type;
        readonly FieldInfo[] fields;
        IType[] fieldTypes;
        KeyValuePair<string, IType>[] generics;
        ILRuntimeType reflectionType;

        internal ILType(AppDomain domain, Type type)
        {
            this.domain = domain;
            this.type = type;
            fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            FieldMapping = new Dictionary<string, int>();
            for (int i = 0; i < fields.Length; i++)
                FieldMapping[fields[i].Name] = i;
        }

        public string Name => type.Name;
        public string FullName => type.FullName ?? type.Name;
        public Type ReflectionType => reflectionType ??= new ILRuntimeType(domain, type);
        public KeyValuePair<string, IType>[] GenericArguments => generics ??= TypeUtil.Generics(domain, type);

        /// <summary>Every instance field declared by this type, by name, as an index into FieldTypes.</summary>
        public Dictionary<string, int> FieldMapping { get; }

        public IType[] FieldTypes => fieldTypes ??= fields.Select(f => domain.GetType(f.FieldType)).ToArray();

        public IMethod GetMethod(string name, int paramCount, bool declaredOnly = false)
            => TypeUtil.Find(type, name, paramCount, declaredOnly);

        public IMethod GetMethod(string name, List<IType> param, IType[] genericArguments, IType returnType = null, bool declaredOnly = false)
            => TypeUtil.Find(type, name, param, genericArguments, returnType, declaredOnly);
    }

    static class TypeUtil
    {
        internal static Type Raw(IType t) => t.ReflectionType.UnderlyingSystemType;

        static MethodInfo[] Methods(Type t, bool declaredOnly)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            return t.GetMethods(declaredOnly ? flags | BindingFlags.DeclaredOnly : flags);
        }

        internal static IMethod Find(Type t, string name, int paramCount, bool declaredOnly)
        {
            MethodInfo m = Methods(t, declaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount);
            return m == null ? null : new ReflectedMethod(m);
        }

        /// <summary>Exact parameter types; with generic arguments only generic methods of that arity match.</summary>
        internal static IMethod Find(Type t, string name, List<IType> param, IType[] genericArguments, IType returnType, bool declaredOnly)
        {
            int count = param == null ? 0 : param.Count;
            int arity = genericArguments == null ? 0 : genericArguments.Length;
            foreach (MethodInfo candidate in Methods(t, declaredOnly))
            {
                MethodInfo m = candidate;
                if (m.Name != name || m.IsGenericMethodDefinition != arity > 0)
                    continue;
                if (arity > 0)
                {
                    if (m.GetGenericArguments().Length != arity)
                        continue;
                    m = m.MakeGenericMethod(genericArguments.Select(Raw).ToArray());
                }
                ParameterInfo[] ps = m.GetParameters();
                bool ok = ps.Length == count && (returnType == null || m.ReturnType == Raw(returnType));
                for (int i = 0; ok && i < count; i++)
                    ok = ps[i].ParameterType == Raw(param[i]);
                if (ok)
                    return new ReflectedMethod(m);
            }
            return null;
        }

        internal static KeyValuePair<string, IType>[] Generics(AppDomain domain, Type t)
        {
            if (!t.IsGenericType)
                return null;
            Type[] names = t.GetGenericTypeDefinition().GetGenericArguments();
            return t.GetGenericArguments().Select((a, i) => new KeyValuePair<string, IType>(names[i].Name, domain.GetType(a))).ToArray();
        }
    }
}

namespace ILRuntime.Reflection
{
    /// <summary>Reflection view of a script type whose fields read and write through ILTypeInstance.</summary>
    public class ILRuntimeType : TypeDelegator
    {
        readonly AppDomain domain;

        internal ILRuntimeType(AppDomain domain, Type type) : base(type)
        {
            this.domain = domain;
        }

        public override FieldInfo GetField(string name, BindingFlags bindingAttr)
        {
            // Public and NonPublic are always added to the caller's flags, so unlike
            // Type.GetField, a non-public field is found even when only Public is requested.
            FieldInfo f = typeImpl.GetField(name, bindingAttr | BindingFlags.Public | BindingFlags.NonPublic);
            return f == null ? null : new ILRuntimeFieldInfo(domain, f);
        }
    }

    /// <summary>Takes ILTypeInstances or adaptors as targets and values; hands script objects out as their CLRInstance.</summary>
    sealed class ILRuntimeFieldInfo : FieldInfo
    {
        readonly AppDomain domain;
        readonly FieldInfo inner;

        internal ILRuntimeFieldInfo(AppDomain domain, FieldInfo inner)
        {
            this.domain = domain;
            this.inner = inner;
        }

        public override string Name => inner.Name;
        public override Type FieldType => inner.FieldType;
        public override Type DeclaringType => inner.DeclaringType;
        public override Type ReflectedType => inner.ReflectedType;
        public override FieldAttributes Attributes => inner.Attributes;
        public override RuntimeFieldHandle FieldHandle => inner.FieldHandle;
        public override object[] GetCustomAttributes(bool inherit) => inner.GetCustomAttributes(inherit);
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => inner.GetCustomAttributes(attributeType, inherit);
        public override bool IsDefined(Type attributeType, bool inherit) => inner.IsDefined(attributeType, inherit);

        /// <summary>A script enum comes out as its underlying integer, as under ILRuntime.</summary>
        public override object GetValue(object obj)
        {
            object value = inner.GetValue(domain.Unwrap(obj));
            return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : domain.Out(value);
        }

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture)
            => inner.SetValue(domain.Unwrap(obj), inner.FieldType.IsEnum && value != null ? Enum.ToObject(inner.FieldType, value) : domain.Unwrap(value), invokeAttr, binder, culture);
    }
}
