// Stand-in for the native LibProtobuf dynamic-message plugin (native code cannot be had here):
// a message tree with a level stack, serialized in a self-describing binary form of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

public static class LibProtobuf
{
    const byte KString = 1, KInt32 = 2, KInt64 = 3, KUInt32 = 4, KUInt64 = 5, KBool = 6, KFloat = 7,
        KDouble = 8, KBytes = 9, KMessage = 10;

    sealed class Field
    {
        public byte Kind;
        public readonly List<object> Values = new List<object>();
    }

    sealed class Message
    {
        public string Name;
        public Dictionary<string, Field> Fields = new Dictionary<string, Field>();
    }

    static Message root;
    static readonly List<Message> levels = new List<Message>();

    static Message Current
    {
        get
        {
            if (levels.Count == 0)
            {
                throw new InvalidOperationException("LibProtobuf: no message");
            }
            return levels[^1];
        }
    }

    public static void Init() => DelMsg();

    public static void DelMsg()
    {
        root = null;
        levels.Clear();
    }

    /// <summary>
    /// Any non-empty name is accepted and no field list is checked later, unlike a protobuf dynamic
    /// message, which needs a descriptor for its type.
    /// </summary>
    public static bool CreateMsg(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return false;
        }
        root = new Message { Name = typeName };
        levels.Clear();
        levels.Add(root);
        return true;
    }

    /// <summary>Makes level n current and drops the deeper levels.</summary>
    public static void SetStack(int n)
    {
        if (n < 0 || n >= levels.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(n));
        }
        levels.RemoveRange(n + 1, levels.Count - n - 1);
    }

    public static void MutableMessage(string field)
    {
        Field f = Find(field, KMessage);
        if (f == null || f.Values.Count == 0)
        {
            Set(field, KMessage, new Message { Name = field });
        }
        levels.Add((Message)Current.Fields[field].Values[0]);
    }

    public static void AddMessage(string field)
    {
        Message m = new Message { Name = field };
        Add(field, KMessage, m);
        levels.Add(m);
    }

    public static void MutableRepeatedMessage(string field, int index) => levels.Add((Message)Item(field, KMessage, index));

    public static void SetString(string field, string value) => Set(field, KString, Encoding.UTF8.GetBytes(value));
    public static void SetInt32(string field, int value) => Set(field, KInt32, value);
    public static void SetInt64(string field, long value) => Set(field, KInt64, value);
    public static void SetUInt32(string field, uint value) => Set(field, KUInt32, value);
    public static void SetUInt64(string field, ulong value) => Set(field, KUInt64, value);
    public static void SetBool(string field, bool value) => Set(field, KBool, value);
    public static void SetFloat(string field, float value) => Set(field, KFloat, value);
    public static void SetDouble(string field, double value) => Set(field, KDouble, value);

    public static void SetBytes(string field, ref byte first, int len) => Set(field, KBytes, MemoryMarshal.CreateSpan(ref first, len).ToArray());

    public static void AddString(string field, string value) => Add(field, KString, Encoding.UTF8.GetBytes(value));
    public static void AddInt32(string field, int value) => Add(field, KInt32, value);
    public static void AddInt64(string field, long value) => Add(field, KInt64, value);
    public static void AddUInt32(string field, uint value) => Add(field, KUInt32, value);
    public static void AddUInt64(string field, ulong value) => Add(field, KUInt64, value);
    public static void AddBool(string field, bool value) => Add(field, KBool, value);
    public static void AddFloat(string field, float value) => Add(field, KFloat, value);
    public static void AddDouble(string field, double value) => Add(field, KDouble, value);
    public static void AddBytes(string field, ref byte first, int len) => Add(field, KBytes, MemoryMarshal.CreateSpan(ref first, len).ToArray());

    public static bool HasField(string field) => Current.Fields.TryGetValue(field, out Field f) && f.Values.Count > 0;

    public static int ListCount(string field) => Current.Fields.TryGetValue(field, out Field f) ? f.Values.Count : 0;

    public static int GetInt32(string field) => Scalar<int>(field, KInt32);
    public static long GetInt64(string field) => Scalar<long>(field, KInt64);
    public static uint GetUInt32(string field) => Scalar<uint>(field, KUInt32);
    public static ulong GetUInt64(string field) => Scalar<ulong>(field, KUInt64);
    public static bool GetBool(string field) => Scalar<bool>(field, KBool);
    public static float GetFloat(string field) => Scalar<float>(field, KFloat);
    public static double GetDouble(string field) => Scalar<double>(field, KDouble);

    public static int GetRepeatedInt32(string field, int i) => (int)Item(field, KInt32, i);
    public static long GetRepeatedInt64(string field, int i) => (long)Item(field, KInt64, i);
    public static uint GetRepeatedUInt32(string field, int i) => (uint)Item(field, KUInt32, i);
    public static ulong GetRepeatedUInt64(string field, int i) => (ulong)Item(field, KUInt64, i);
    public static bool GetRepeatedBool(string field, int i) => (bool)Item(field, KBool, i);
    public static float GetRepeatedFloat(string field, int i) => (float)Item(field, KFloat, i);
    public static double GetRepeatedDouble(string field, int i) => (double)Item(field, KDouble, i);

    public static int GetStringLen(string field) => Scalar<byte[]>(field, KString)?.Length ?? 0;
    public static int GetBytesLen(string field) => Scalar<byte[]>(field, KBytes)?.Length ?? 0;
    public static void GetString(string field, ref byte first) => CopyOut(Scalar<byte[]>(field, KString), ref first);
    public static void GetBytes(string field, ref byte first) => CopyOut(Scalar<byte[]>(field, KBytes), ref first);

    public static int GetRepeatedStringLen(string field, int i) => ((byte[])Item(field, KString, i)).Length;
    public static int GetRepeatedBytesLen(string field, int i) => ((byte[])Item(field, KBytes, i)).Length;
    public static void GetRepeatedString(string field, int i, ref byte first) => CopyOut((byte[])Item(field, KString, i), ref first);
    public static void GetRepeatedBytes(string field, int i, ref byte first) => CopyOut((byte[])Item(field, KBytes, i), ref first);

    public static int GetSerializeLength() => Serialize().Length;

    /// <summary>Writes the root message; the buffer must hold GetSerializeLength() bytes.</summary>
    public static void SerializeMsg(ref byte first)
    {
        byte[] data = Serialize();
        data.CopyTo(MemoryMarshal.CreateSpan(ref first, data.Length));
    }

    /// <summary>Reads exactly len bytes into the root; false, leaving the tree as it was, on bad input.</summary>
    public static bool ParseMsg(ref byte first, int len)
    {
        if (root == null || len < 0)
        {
            return false;
        }
        byte[] data = MemoryMarshal.CreateSpan(ref first, len).ToArray();
        Message parsed;
        try
        {
            using (BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                parsed = ReadMessage(r, 0);
                if (r.BaseStream.Position != len)
                {
                    return false;
                }
            }
        }
        catch (Exception e) when (e is IOException || e is FormatException || e is InvalidDataException)
        {
            return false;
        }
        if (parsed.Name != root.Name)
        {
            return false;
        }
        root.Fields = parsed.Fields;
        levels.Clear();
        levels.Add(root);
        return true;
    }

    static bool IsText(byte kind) => kind == KString || kind == KBytes;

    /// <summary>The field of the current message or null; strings and bytes read as each other.</summary>
    static Field Find(string field, byte kind)
    {
        if (!Current.Fields.TryGetValue(field, out Field f))
        {
            return null;
        }
        if (f.Kind != kind && !(IsText(f.Kind) && IsText(kind)))
        {
            throw new InvalidOperationException("LibProtobuf: '" + field + "' is of another kind");
        }
        return f;
    }

    static void Set(string field, byte kind, object value) => Current.Fields[field] = new Field { Kind = kind, Values = { value } };

    static void Add(string field, byte kind, object value)
    {
        Field f = Find(field, kind);
        if (f == null)
        {
            Current.Fields[field] = f = new Field { Kind = kind };
        }
        f.Values.Add(value);
    }

    static T Scalar<T>(string field, byte kind)
    {
        Field f = Find(field, kind);
        return f == null || f.Values.Count == 0 ? default(T) : (T)f.Values[0];
    }

    static object Item(string field, byte kind, int i)
    {
        Field f = Find(field, kind);
        if (f == null || i < 0 || i >= f.Values.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(i));
        }
        return f.Values[i];
    }

    static void CopyOut(byte[] value, ref byte first)
    {
        if (value != null)
        {
            value.CopyTo(MemoryMarshal.CreateSpan(ref first, value.Length));
        }
    }

    /// <summary>
    /// The bytes are this stub's own format: field names as strings, the kind codes above and a
    /// count per field, not the protobuf wire format of field numbers and wire types. A real
    /// protobuf decoder cannot read them, and ParseMsg accepts only bytes written here.
    /// </summary>
    static byte[] Serialize()
    {
        if (root == null)
        {
            throw new InvalidOperationException("LibProtobuf: no message");
        }
        MemoryStream ms = new MemoryStream();
        using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8))
        {
            WriteMessage(w, root);
        }
        return ms.ToArray();
    }

    // Message: name, field count, then per field: name, kind byte, value count, values.
    static void WriteMessage(BinaryWriter w, Message m)
    {
        w.Write(m.Name);
        w.Write7BitEncodedInt(m.Fields.Count);
        foreach (KeyValuePair<string, Field> kv in m.Fields)
        {
            w.Write(kv.Key);
            w.Write(kv.Value.Kind);
            w.Write7BitEncodedInt(kv.Value.Values.Count);
            foreach (object v in kv.Value.Values)
            {
                switch (kv.Value.Kind)
                {
                    case KString:
                    case KBytes:
                        byte[] b = (byte[])v;
                        w.Write7BitEncodedInt(b.Length);
                        w.Write(b);
                        break;
                    case KInt32: w.Write((int)v); break;
                    case KInt64: w.Write((long)v); break;
                    case KUInt32: w.Write((uint)v); break;
                    case KUInt64: w.Write((ulong)v); break;
                    case KBool: w.Write((bool)v); break;
                    case KFloat: w.Write((float)v); break;
                    case KDouble: w.Write((double)v); break;
                    default: WriteMessage(w, (Message)v); break;
                }
            }
        }
    }

    static Message ReadMessage(BinaryReader r, int depth)
    {
        if (depth > 100)
        {
            throw new InvalidDataException();
        }
        Message m = new Message { Name = r.ReadString() };
        int fields = ReadCount(r);
        for (int i = 0; i < fields; i++)
        {
            string name = r.ReadString();
            Field f = new Field { Kind = r.ReadByte() };
            if (f.Kind < KString || f.Kind > KMessage || !m.Fields.TryAdd(name, f))
            {
                throw new InvalidDataException();
            }
            int count = ReadCount(r);
            for (int j = 0; j < count; j++)
            {
                f.Values.Add(ReadValue(r, f.Kind, depth));
            }
        }
        return m;
    }

    static object ReadValue(BinaryReader r, byte kind, int depth)
    {
        switch (kind)
        {
            case KString:
            case KBytes:
                return r.ReadBytes(ReadCount(r));
            case KInt32: return r.ReadInt32();
            case KInt64: return r.ReadInt64();
            case KUInt32: return r.ReadUInt32();
            case KUInt64: return r.ReadUInt64();
            case KBool:
                byte b = r.ReadByte();
                if (b > 1)
                {
                    throw new InvalidDataException();
                }
                return b == 1;
            case KFloat: return r.ReadSingle();
            case KDouble: return r.ReadDouble();
            default: return ReadMessage(r, depth + 1);
        }
    }

    /// <summary>A count no larger than the bytes left (every item takes at least one byte).</summary>
    static int ReadCount(BinaryReader r)
    {
        int n = r.Read7BitEncodedInt();
        if (n < 0 || n > r.BaseStream.Length - r.BaseStream.Position)
        {
            throw new EndOfStreamException();
        }
        return n;
    }
}
