namespace HotFixCode
{
    /// <summary>
    /// Entry point that Launcher calls once the script assembly is loaded.
    /// </summary>
    public class main
    {
        public static GameInstance GetGameInstance()
        {
            return new GameInstance();
        }
    }
}
