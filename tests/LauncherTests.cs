/*
 * Runs a Launcher component frame by frame, in editor and player mode, until it removes itself.
 * Then checks that the script GameInstance ran PreInit, is stored on GameController, and that
 * screen height and managers are set.
 */
using SG;
using UnityEngine;
using Xunit;

public class LauncherTests : EngineTest
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void StartRunsPreInitAndStoresGameInstance(bool isEditor)
    {
        Application.isEditor = isEditor;
        Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
        // At most 300 frames; a destroyed component compares equal to null through
        // UnityEngine.Object's == operator, which ends the loop.
        for (int i = 0; i < 300 && launcher != null; i++)
            EngineLoop.Frame();

        Assert.True(launcher == null);
        Assert.Contains("[Log] GameInstance.PreInit", Debug.Logs);
        Assert.Equal("GameInstance", ((ILRuntime.Runtime.Intepreter.ILTypeInstance)Global.GameController.GameInstance).Type.Name);
        Assert.Equal(1280, Screen.height);
        Assert.NotNull(Global.AssetLoadManager);
        Assert.NotNull(Global.TaskManager);
    }
}
