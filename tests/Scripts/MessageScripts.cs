/*
 * Protobuf message classes that NetworkTests creates inside the script domain. All holds one field
 * of each kind: a nested message, strings, signed and unsigned integers, bool, float, double,
 * bytes, an enum, and a repeated list of each scalar type. Sub is the nested type. Their private
 * fields are never read in C# code here, only through reflection, hence the suppressed
 * unused-field warnings.
 */
#pragma warning disable CS0169, CS0414
using System.Collections.Generic;
using ProtoBuf;

namespace LYNet.Msg
{
    public enum Camp { Red, Blue, Green }

    public class Sub : IExtensible
    {
        private int _id;
        private IExtension extensionObject;
        /// <summary>
        /// The extension object is passed by ref so that Extensible can create it and store it into
        /// this field on demand.
        /// </summary>
        public IExtension GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    public class All : IExtensible
    {
        private Sub _sub;
        private Sub _none;
        /// <summary>
        /// Both strings start as "" rather than null, which is the value the tests expect after a
        /// parse when the sender left them "".
        /// </summary>
        private string _s = "";
        private string _e = "";
        private int _i;
        private long _l;
        private uint _u;
        private ulong _ul;
        private bool _b;
        private float _f;
        private double _d;
        private byte[] _raw;
        /// <summary>
        /// Blue is 1, so the 2 set by the test (Green) differs from the default.
        /// </summary>
        private Camp _camp = Camp.Blue;
        /// <summary>
        /// The lists are created once and never reassigned; tests fill them by adding, and parsing
        /// appends to them.
        /// </summary>
        private readonly List<byte[]> _lraw = new List<byte[]>();
        private readonly List<int> _li = new List<int>();
        private readonly List<long> _ll = new List<long>();
        private readonly List<uint> _lu = new List<uint>();
        private readonly List<ulong> _lul = new List<ulong>();
        private readonly List<bool> _lb = new List<bool>();
        private readonly List<float> _lf = new List<float>();
        private readonly List<double> _ld = new List<double>();
        private readonly List<string> _ls = new List<string>();
        private IExtension extensionObject;
        public IExtension GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
