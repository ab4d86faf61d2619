using System;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the scene's part: sets the serialized fields a scene file would set.
static class TestScene
{
    public static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Starts a clean engine that surfaces game exceptions.
    public static void Fresh()
    {
        UnityEngine.EngineHost.Reset();
        UnityEngine.EngineHost.RethrowExceptions = true;
    }

    // Taps the HUD's attack button every frame (the player shoots the nearest enemy in range) and the ground by the spot
    // to walk there, or by a dropped pickup to pick it up when collecting.
    public static void Fight(float seconds, UnityEngine.Vector3 spot, bool collect = false)
    {
        var attack = UnityEngine.GameObject.Find("AttackButton").GetComponent<UnityEngine.UI.Button>();
        for (float t = 0; t < seconds - 1e-4f; t += 0.05f)
        {
            attack.onClick.Invoke();
            var pickup = collect ? UnityEngine.Object.FindObjectOfType<CollectibleHandler>() : null;
            LevelController.Instance.player.GetComponent<TapToMove>().setTarget(pickup != null ? pickup.transform.position : spot);
            UnityEngine.EngineHost.Step(0.05f);
        }
    }

    public static void Run(float seconds, float frame = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += frame) UnityEngine.EngineHost.Step(frame);
    }
}

// A test of the game's own data: Resources.Load reads the game's Resources folder (found by walking up
// from the test assembly) and Application.persistentDataPath is a new empty folder; both are put back
// when the test ends.
public abstract class GameDataTest : IDisposable
{
    const string SaveVariable = "UNITY_PERSISTENT_DATA_PATH";
    readonly string previousResources = UnityEngine.EngineHost.ResourcesPath;
    readonly string previousSave = Environment.GetEnvironmentVariable(SaveVariable);
    protected readonly string SaveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "swim-tests-" + Guid.NewGuid().ToString("N"));

    protected GameDataTest()
    {
        TestScene.Fresh();
        for (var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string candidate = System.IO.Path.Combine(dir.FullName, "001_Swim", "Resources");
            if (System.IO.Directory.Exists(candidate)) { UnityEngine.EngineHost.ResourcesPath = candidate; break; }
        }
        Environment.SetEnvironmentVariable(SaveVariable, SaveFolder);
    }

    // The start's "Game" scene on a save with that many missions completed: the first scene, then the player's
    // current mission, as the galaxy map's play button starts it.
    protected void PlayGame(int completedMissions)
    {
        System.IO.Directory.CreateDirectory(SaveFolder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(SaveFolder, "playerdata.json"), UnityEngine.JsonUtility.ToJson(new PlayerData { highestCompletedLevel = completedMissions - 1 }));
        // The first scene's LiveEventsController asks for tournaments, which this build lacks: logged, as in the game.
        UnityEngine.EngineHost.RethrowExceptions = false;
        UnityEngine.EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        UnityEngine.EngineHost.Step(0f);
        GameData.Instance.setSessionDataForLevel(completedMissions, null);
        TransitionManager.Instance.transitionTo("Game");
        TestScene.Run(2f);
    }

    public void Dispose()
    {
        UnityEngine.EngineHost.Reset();
        UnityEngine.EngineHost.ResourcesPath = previousResources;
        Environment.SetEnvironmentVariable(SaveVariable, previousSave);
        if (System.IO.Directory.Exists(SaveFolder)) System.IO.Directory.Delete(SaveFolder, true);
    }
}
