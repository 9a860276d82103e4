/*
 * Lets a type written in ILRuntime script implement protobuf-net's IExtensible. The adaptor
 * reports IExtensible as the base CLR type and Adaptor as its wrapper, and CreateCLRInstance wraps
 * each script instance together with its AppDomain, so CLR code calling GetExtensionObject reaches
 * the script's own method.
 */
using System;

using ILRuntime.Runtime.Enviorment;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using ProtoBuf;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public class IExtensibleAdaptor : CrossBindingAdaptor
{
    public IExtensibleAdaptor()
    {

    }

    public override System.Type BaseCLRType
    {
        get
        {
            return typeof(ProtoBuf.IExtensible);
        }
    }

    public override System.Type AdaptorType
    {
        get
        {
            return typeof(Adaptor);
        }
    }

    public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
    {
        return new Adaptor(appdomain, instance);
    }
    
    public class Adaptor : ProtoBuf.IExtensible, CrossBindingAdaptorType
    {
        ILTypeInstance instance;
        AppDomain appdomain;

        public Adaptor(AppDomain appdomain, ILTypeInstance instance)
        {
            this.appdomain = appdomain;
            this.instance = instance;
        }

        public ILTypeInstance ILInstance { get { return instance; } }


        public ProtoBuf.IExtension GetExtensionObject(bool createIfMissing)
        {
            object res = null;
            // The lookup matches the name and a one-parameter count on the script type. If no such
            // method exists, or the script returns something that is not an IExtension, the caller
            // gets null.
            IMethod m = instance.Type.GetMethod("GetExtensionObject", 1);
            if (m != null)
            {
                res = appdomain.Invoke(m, instance, createIfMissing);
            }
            return res as ProtoBuf.IExtension;
        }
    }
}
