namespace HotFixCode
{
    /// <summary>
    /// 战斗管理: one instance, cleared when the application quits.
    /// </summary>
    public class CombatManager
    {
        private static CombatManager instance;

        public static CombatManager GetInstance()
        {
            if (instance == null)
                instance = new CombatManager();
            return instance;
        }

        public void Clear()
        {
            instance = null;
        }
    }
}
