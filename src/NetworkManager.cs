/*
 * Converts script-side (ILRuntime) message objects to Protobuf bytes and back by walking their
 * fields and driving the native LibProtobuf builder, and also starts the HTTP and TCP connection
 * objects the class holds. SerializeMsg and both ParseMsg overloads set up a message with Init and
 * CreateMsg, call SetPBMsg or GetPBMsg at depth 0, then release it with DelMsg. The LibProtobuf
 * calls take no message handle, so they all act on the one message made by CreateMsg, and SetStack
 * picks the nesting level that field calls read or write. Nested messages are handled by recursion
 * at depth + 1, and after each one SetStack returns to the caller's depth.
 */
using UnityEngine;
using System.Collections;
using System;
using LYNet;
using CrossBindingAdaptorType = ILRuntime.Runtime.Enviorment.CrossBindingAdaptorType;
using ILTypeInstance = ILRuntime.Runtime.Intepreter.ILTypeInstance;

/// <summary>
/// Single shared instance through TSingleton, holding both connection objects and the Protobuf
/// conversion helpers.
/// </summary>
public class NetworkManager : TSingleton<NetworkManager>
{
    /// <summary>
    /// Made while the instance is built, by GameNet.StartHttp with the name "AuthNet"; netTcp below
    /// is made the same way through StartTcp with "GamerNet".
    /// </summary>
    public LYNet.HttpObject netHttp = LYNet.GameNet.StartHttp("AuthNet");
    public LYNet.TcpObject netTcp = LYNet.GameNet.StartTcp("GamerNet");

    /// <summary>
    /// Private, so code outside the class cannot create its own instance.
    /// </summary>
    private NetworkManager()
    { }


    //支持脚本对象自动序列化 send(Protobuf协议)
    public void SetPBMsg(ILTypeInstance clrObject, int stack)
    {
        // Writes each field of clrObject into the message at depth stack, so that level must
        // already exist: the root comes from CreateMsg, and nested levels come from MutableMessage
        // or AddMessage just before the recursive call.
        LibProtobuf.SetStack(stack);
        // FieldMapping maps each script field name to its index; the name is used both to reach
        // the field by reflection and to derive the Protobuf field name.
        foreach (var it in clrObject.Type.FieldMapping)
        {
            // Any field whose name contains "extensionObject" is never written to the message.
            if (it.Key.Contains("extensionObject")) continue;
            System.Reflection.FieldInfo fieldInfo = (clrObject.Type.ReflectionType as ILRuntime.Reflection.ILRuntimeType).GetField(it.Key);
            // Every '@' is removed and then the first character is dropped, so a key "_id" gives
            // the Protobuf field name "id".
            var fieldName = it.Key.Replace("@", string.Empty).Substring(1);
            var msgValue = fieldInfo.GetValue(clrObject);
            // A null member is left out, so the field stays unset in the message.
            if (msgValue == null)
            {
                continue; 
            }
            // Types are compared exactly, so a boxed value of any type not listed in these tests
            // falls through to the nested-message branch at the end.
            if (msgValue.GetType() == typeof(System.String))
            {
                LibProtobuf.SetString(fieldName, msgValue as string);
            }
            else if (msgValue.GetType() == typeof(System.Int32))
            {
                LibProtobuf.SetInt32(fieldName, (System.Int32)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.Int64))
            {
                LibProtobuf.SetInt64(fieldName, (System.Int64)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.UInt32))
            {
                LibProtobuf.SetUInt32(fieldName, (System.UInt32)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.UInt64))
            {
                LibProtobuf.SetUInt64(fieldName, (System.UInt64)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.Boolean))
            {
                LibProtobuf.SetBool(fieldName, (System.Boolean)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.Single))
            {
                LibProtobuf.SetFloat(fieldName, (System.Single)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.Double))
            {
                LibProtobuf.SetDouble(fieldName, (System.Double)msgValue);
            }
            else if (msgValue.GetType() == typeof(System.Byte[]))
            {
                byte[] bytes = msgValue as byte[];
                // SetBytes takes a ref to element 0, so an empty array is skipped and the field
                // stays unset.
                if (bytes.Length > 0)
                {
                    LibProtobuf.SetBytes(fieldName, ref bytes[0], bytes.Length);
                }
            }
            else if (msgValue is System.Collections.IList)
            {
                // byte[] also implements IList, which is why the byte[] test above must come
                // first; here each element is appended as one repeated entry, using the same exact
                // type tests as the single-value branch.
                foreach (var item in msgValue as System.Collections.IList)
                {
                    if(item.GetType() == typeof(System.String))
                    {
                        LibProtobuf.AddString(fieldName, item as string);
                    }
                    else if (item.GetType() == typeof(System.Int32))
                    {
                        LibProtobuf.AddInt32(fieldName, (System.Int32)item);
                    }
                    else if (item.GetType() == typeof(System.Int64))
                    {
                        LibProtobuf.AddInt64(fieldName, (System.Int64)item);
                    }
                    else if (item.GetType() == typeof(System.UInt32))
                    {
                        LibProtobuf.AddUInt32(fieldName, (System.UInt32)item);
                    }
                    else if (item.GetType() == typeof(System.UInt64))
                    {
                        LibProtobuf.AddUInt64(fieldName, (System.UInt64)item);
                    }
                    else if (item.GetType() == typeof(System.Boolean))
                    {
                        LibProtobuf.AddBool(fieldName, (System.Boolean)item);
                    }
                    else if (item.GetType() == typeof(System.Single))
                    {
                        LibProtobuf.AddFloat(fieldName, (System.Single)item);
                    }
                    else if (item.GetType() == typeof(System.Double))
                    {
                        LibProtobuf.AddDouble(fieldName, (System.Double)item);
                    }
                    else if (item.GetType() == typeof(System.Byte[]))
                    {
                        byte[] bytes = item as byte[];
                        if (bytes.Length > 0)
                        {
                            LibProtobuf.AddBytes(fieldName, ref bytes[0], bytes.Length);
                        }
                    }
                    else
                    {
                        // AddMessage appends a new repeated element, and the recursive call at
                        // stack + 1 fills that element.
                        LibProtobuf.AddMessage(fieldName);
                        SetPBMsg((item as CrossBindingAdaptorType).ILInstance, stack + 1);
                        // The recursive call left the depth at stack + 1, so it is set back before
                        // the next item or field is written at this level.
                        LibProtobuf.SetStack(stack);
                    }
                }
            }
            else
            {
                // Any other value is cast to CrossBindingAdaptorType, and its ILInstance is
                // written into the nested message that MutableMessage selects.
                LibProtobuf.MutableMessage(fieldName);
                SetPBMsg((msgValue as CrossBindingAdaptorType).ILInstance, stack + 1);
                LibProtobuf.SetStack(stack);
            }
        }
    }

    //支持脚本对象自动反序列化 recv(Protobuf协议)
    public void GetPBMsg(ILTypeInstance clrObject, int stack)
    {
        // Reads the message at depth stack back into clrObject; the depth is set the same way as
        // in SetPBMsg, and each nested read is followed by a SetStack back to this level.
        LibProtobuf.SetStack(stack);
        var FieldMapping = clrObject.Type.FieldMapping;
        foreach (var it in FieldMapping)
        {
            if (it.Key.Contains("extensionObject")) continue;
            var fieldIndex = it.Value;
            System.Reflection.FieldInfo fieldInfo = (clrObject.Type.ReflectionType as ILRuntime.Reflection.ILRuntimeType).GetField(it.Key);
            var fieldName = it.Key.Replace("@",string.Empty).Substring(1);
            var fieldValue = fieldInfo.GetValue(clrObject);
            // The declared type, looked up by the field's index, is what decides the path when the
            // member is null or holds bytes.
            var fieldType = clrObject.Type.FieldTypes[fieldIndex];

            // A null or bytes member can only be filled as bytes or as a new nested object, and
            // only when the message carries that field.
            if (fieldValue == null || fieldType.FullName == "System.Byte[]")
            {
                if (!LibProtobuf.HasField(fieldName))
                {
                    continue;
                }
                if (fieldType.FullName == "System.Byte[]")
                {
                    int len = LibProtobuf.GetBytesLen(fieldName);
                    // The ref to element 0 needs at least one element, so zero-length bytes leave
                    // the member as it was.
                    if (len > 0)
                    {
                        byte[] bytes = new byte[len];
                        LibProtobuf.GetBytes(fieldName, ref bytes[0]);
                        fieldInfo.SetValue(clrObject, bytes);
                    }
                }
                else
                {
                    // A new script object of the declared type is created and filled from the
                    // nested message, then stored, so a null member becomes a populated object
                    // only when the field is present.
                    fieldValue = ScriptClient.NewObject(fieldType.FullName);
                    LibProtobuf.MutableMessage(fieldName);
                    GetPBMsg(fieldValue as ILTypeInstance, stack+1);
                    fieldInfo.SetValue(clrObject, fieldValue);
                    // Restores this level after the recursive call left the depth at stack + 1.
                    LibProtobuf.SetStack(stack);
                }
                continue;
            }

            // For the remaining members, the value already in the field picks the reader, so only
            // members that are initialized, such as value types or non-null strings and lists,
            // reach these branches.
            if (fieldValue.GetType() == typeof(System.String))
            {
                // The UTF-8 length is fetched first, a buffer of that size is filled, and then it
                // is decoded; a length of 0 stores string.Empty rather than leaving the old text.
                int len = LibProtobuf.GetStringLen(fieldName);
                if (len > 0)
                {
                    byte[] bytes = new byte[len];
                    LibProtobuf.GetString(fieldName, ref bytes[0]);
                    fieldInfo.SetValue(clrObject, System.Text.Encoding.UTF8.GetString(bytes));
                }
                else
                {
                    fieldInfo.SetValue(clrObject, string.Empty);
                }
                continue;
            }
            if (fieldValue.GetType() == typeof(System.Int32))
            {
                // Scalars are read without a HasField test, so each such member is overwritten on
                // every parse.
                fieldInfo.SetValue(clrObject, LibProtobuf.GetInt32(fieldName));
                continue;
            }
            if (fieldValue.GetType() == typeof(System.Int64))
            {
                fieldInfo.SetValue(clrObject, LibProtobuf.GetInt64(fieldName));
                continue;
            }
            if (fieldValue.GetType() == typeof(System.UInt32))
            {
                fieldInfo.SetValue(clrObject, LibProtobuf.GetUInt32(fieldName));
                continue;
            }
            if (fieldValue.GetType() == typeof(System.UInt64))
            {
                fieldInfo.SetValue(clrObject, LibProtobuf.GetUInt64(fieldName));
                continue;
            }
            if (fieldValue.GetType() == typeof(System.Boolean))
            {
                fieldInfo.SetValue(clrObject, LibProtobuf.GetBool(fieldName));
                continue;
            }
            if (fieldValue.GetType() == typeof(System.Single))
            {
                fieldInfo.SetValue(clrObject, LibProtobuf.GetFloat(fieldName));
                continue;
            }
            if (fieldValue.GetType() == typeof(System.Double))
            {
                fieldInfo.SetValue(clrObject, LibProtobuf.GetDouble(fieldName));
                continue;
            }
            if (fieldValue is System.Collections.IList)
            {
                // Items are appended to the list already in the member and nothing is cleared
                // first; with a count of 0 the list is left as it was.
                int repeatedLen = LibProtobuf.ListCount(fieldName);
                if (repeatedLen == 0)
                {
                    continue;
                }
                // The list's element type, taken from its first generic argument, picks the reader
                // for every item.
                var genericType = fieldType.GenericArguments[0].Value.FullName;
                for (int i = 0; i < repeatedLen; i ++)
                {
                    if (genericType == "System.String")
                    {
                        int len = LibProtobuf.GetRepeatedStringLen(fieldName, i);
                        if (len > 0)
                        {
                            byte[] bytes = new byte[len];
                            LibProtobuf.GetRepeatedString(fieldName, i, ref bytes[0]);
                            (fieldValue as System.Collections.Generic.List<string>).Add(System.Text.Encoding.UTF8.GetString(bytes));
                        }
                        else
                        {
                            (fieldValue as System.Collections.Generic.List<string>).Add(string.Empty);
                        }
                        continue;
                    }
                    if (genericType == "System.Int32")
                    {
                        (fieldValue as System.Collections.Generic.List<System.Int32>).Add(LibProtobuf.GetRepeatedInt32(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.Int64")
                    {
                        (fieldValue as System.Collections.Generic.List<System.Int64>).Add(LibProtobuf.GetRepeatedInt64(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.UInt32")
                    {
                        (fieldValue as System.Collections.Generic.List<System.UInt32>).Add(LibProtobuf.GetRepeatedUInt32(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.UInt64")
                    {
                        (fieldValue as System.Collections.Generic.List<System.UInt64>).Add(LibProtobuf.GetRepeatedUInt64(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.Boolean")
                    {
                        (fieldValue as System.Collections.Generic.List<System.Boolean>).Add(LibProtobuf.GetRepeatedBool(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.Single")
                    {
                        (fieldValue as System.Collections.Generic.List<System.Single>).Add(LibProtobuf.GetRepeatedFloat(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.Double")
                    {
                        (fieldValue as System.Collections.Generic.List<System.Double>).Add(LibProtobuf.GetRepeatedDouble(fieldName, i));
                        continue;
                    }
                    if (genericType == "System.Byte[]")
                    {
                        // A zero-length entry is not added, so a list of bytes can end up shorter
                        // than the repeated count.
                        int len = LibProtobuf.GetRepeatedBytesLen(fieldName, i);
                        if (len > 0)
                        {
                            byte[] bytes = new byte[len];
                            LibProtobuf.GetRepeatedBytes(fieldName, i, ref bytes[0]);
                            (fieldValue as System.Collections.Generic.List<byte[]>).Add(bytes);
                        }
                        continue;
                    }
                    // Any other element type is taken as a nested message: a new script object of
                    // that type is made, and MutableRepeatedMessage selects element i for the
                    // recursive read.
                    object itemValue = ScriptClient.NewObject(fieldType.GenericArguments[0].Value.FullName);
                    LibProtobuf.MutableRepeatedMessage(fieldName, i);
                    System.Type type = fieldInfo.FieldType;
                    // Add is found by reflection with an IExtensibleAdaptor.Adaptor parameter, and
                    // the object's CLRInstance is passed to it, so the list receives the adaptor
                    // wrapping the script object.
                    System.Type[] argsList = new System.Type[1] { typeof(IExtensibleAdaptor.Adaptor) };
                    System.Reflection.MethodInfo method = type.GetMethod("Add", argsList);
                    GetPBMsg(itemValue as ILTypeInstance, stack + 1);
                    // The item is added only after GetPBMsg has filled it, and the depth is then
                    // restored so that element i + 1 is read at this level.
                    method.Invoke(fieldValue, new object[1] { (itemValue as ILTypeInstance).CLRInstance });
                    LibProtobuf.SetStack(stack);
                }
            }
        }
    }

    //生成protobuf数据包
    public byte[] SerializeMsg(object msg)
    {
        // Init, CreateMsg, SetPBMsg, serialize and then DelMsg must run in this order with no
        // other conversion in between, because they all share the one message inside LibProtobuf.
        LibProtobuf.Init();
        CrossBindingAdaptorType sc = msg as CrossBindingAdaptorType;
        ILTypeInstance msgInstance = sc.ILInstance;
        // msg must wrap a script object; the message type is chosen by that object's type Name.
        LibProtobuf.CreateMsg(msgInstance.Type.Name);
        SetPBMsg(msgInstance, 0);
        // The buffer is sized from the serialized length and written through a ref to its first
        // byte; a message of defaults serializes to no bytes and has nothing to write.
        int length = LibProtobuf.GetSerializeLength();
        byte[] send = new byte[length];
        if (length > 0)
            LibProtobuf.SerializeMsg(ref send[0]);
        // The message is released only after its bytes have been copied into send, which then
        // belongs to the caller.
        LibProtobuf.DelMsg();
        return send;
    }
    
    //解析protobuf数据包
    public void ParseMsg(RecvData recv)
    {
        // Fills recv.user, which must wrap a script object, from the received packet.
        LibProtobuf.Init();
        var sc = recv.user as CrossBindingAdaptorType;
        ILTypeInstance clrObject = sc.ILInstance;
        // If CreateMsg fails, nothing is parsed and the object keeps its values, but DelMsg below
        // still runs.
        if (LibProtobuf.CreateMsg(clrObject.Type.Name))
        {
            // The length comes from the packet header, not from data.Length, so recv.data may be
            // larger than the payload. An empty payload is a valid message of defaults.
            if (recv.head.len == 0 || LibProtobuf.ParseMsg(ref recv.data[0], (int)recv.head.len))
            {
                GetPBMsg(clrObject, 0);
            }
        }
        // DelMsg runs whether or not the create or parse step succeeded.
        LibProtobuf.DelMsg();
    }

    /// <summary>
    /// Same as the overload above, but it parses a bare byte array into obj, and the array's own
    /// length is the payload length.
    /// </summary>
    public void ParseMsg(object obj, byte[] data)
    {
        LibProtobuf.Init();
        var sc = obj as CrossBindingAdaptorType;
        ILTypeInstance clrObject = sc.ILInstance;
        if (LibProtobuf.CreateMsg(clrObject.Type.Name))
        {
            // Here the whole array is the payload; an empty one is a valid message of defaults.
            if (data.Length == 0 || LibProtobuf.ParseMsg(ref data[0], data.Length))
            {
                GetPBMsg(clrObject, 0);
            }
        }
        LibProtobuf.DelMsg();
    }
    /// <summary>
    /// A timestamp of 86400 gives 1970-01-02 00:00 UTC, which is then shown in the device's local
    /// time zone.
    /// </summary>
    public DateTime ConvertIntDateTime(uint timestamp)
    {
        // The seconds are added to the 1970 epoch (UTC) before the instant is moved to local time,
        // so summer time applies by the date itself.
        return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1).AddSeconds(timestamp));
    }
}
