/*
 * Script classes compiled into the TestScripts domain for ScriptTests. Hero logs every lifecycle
 * and physics callback with a "Hero." prefix that the tests read back from Debug.Logs.
 * CombatManager is a lazily created singleton whose Clear is logged, and Calc offers overloads, a
 * constructor argument and a static method. HeroMsg and Unit exist only for type-name resolution.
 */
using UnityEngine;

namespace TestScripts
{
    public class Hero
    {
        static void L(string s) => Debug.Log("Hero." + s);
        public void Awake(GameObject go) => L("Awake " + go.name);
        public void Start() => L("Start");
        public void Update() => L("Update");
        public void LateUpdate() => L("LateUpdate");
        public void FixedUpdate() => L("FixedUpdate");
        public void OnDestroy() => L("OnDestroy");
        /// <summary>
        /// Logging the argument's runtime type name shows which physics message arrived.
        /// </summary>
        public void OnTriggerEnter(Collider c) => L("Hit " + c.GetType().Name);
        public void OnCollisionEnter(Collision c) => L("Hit " + c.GetType().Name);
        public void OnTriggerEnter2D(Collider2D c) => L("Hit " + c.GetType().Name);
        public void OnCollisionEnter2D(Collision2D c) => L("Hit " + c.GetType().Name);
    }

    public class CombatManager
    {
        static CombatManager instance;
        /// <summary>
        /// ??= creates the instance on first call and returns the same one afterwards.
        /// </summary>
        public static CombatManager GetInstance() => instance ??= new CombatManager();
        public void Clear() => Debug.Log("CombatManager.Clear");
    }

    public class Calc
    {
        readonly int n;
        public Calc() { }
        public Calc(int n) => this.n = n;
        /// <summary>
        /// Adds the n given to the constructor; the parameterless constructor leaves n at 0.
        /// </summary>
        public string F(int a) => "int" + (a + n);
        public string F(string s) => "str" + s;
        public static int Twice(int a) => a * 2;
    }
}

namespace TestScripts.LYNet
{
    public class HeroMsg : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Returns null whatever createIfMissing is.
        /// </summary>
        public ProtoBuf.IExtension GetExtensionObject(bool createIfMissing) => null;
    }
}

namespace TestScripts.HeroSystem
{
    public class Unit
    {
    }
}
