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

    // Taps the HUD's attack button every frame (the player shoots the nearest enemy in range) and drags on the screen to
    // walk to the spot, or to a dropped pickup to pick it up when collecting; lets go at the end.
    public static void Fight(float seconds, UnityEngine.Vector3 spot, bool collect = false)
    {
        var attack = UnityEngine.GameObject.Find("AttackButton").GetComponent<UnityEngine.UI.Button>();
        for (float t = 0; t < seconds - 1e-4f; t += 0.05f)
        {
            attack.onClick.Invoke();
            var pickup = collect ? UnityEngine.Object.FindObjectOfType<CollectibleHandler>() : null;
            Drag((pickup != null ? pickup.transform.position : spot) - LevelController.Instance.player.transform.position);
            UnityEngine.EngineHost.Step(0.05f);
        }
        UnityEngine.EngineHost.SetTouches();
    }

    // Drags on the screen until the player stands at the spot (at most 20 s), then lets go.
    public static void Walk(UnityEngine.Vector3 spot)
    {
        for (int i = 0; i < 400 && (UnityEngine.Input.touchCount > 0 || (spot - LevelController.Instance.player.transform.position).magnitude > 0.5f); i++)
        {
            Drag(spot - LevelController.Instance.player.transform.position);
            UnityEngine.EngineHost.Step(0.05f);
        }
    }

    // A finger down at the screen's centre, dragged 50 pixels the way to walk (up the screen is forward); lifted when
    // the way is shorter than the player's step.
    public static void Drag(UnityEngine.Vector3 way)
    {
        way.y = 0f;
        if (way.magnitude <= 0.3f) { UnityEngine.EngineHost.SetTouches(); return; }
        bool down = UnityEngine.Input.touchCount > 0;
        UnityEngine.Vector2 centre = new UnityEngine.Vector2(400f, 300f);
        UnityEngine.Vector2 at = down ? centre + (UnityEngine.Vector2)(new UnityEngine.Vector3(way.x, way.z, 0f).normalized * 50f) : centre;
        UnityEngine.EngineHost.SetTouches(new UnityEngine.Touch { phase = down ? UnityEngine.TouchPhase.Moved : UnityEngine.TouchPhase.Began, position = at });
    }

    public static void Run(float seconds, float frame = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += frame) UnityEngine.EngineHost.Step(frame);
    }

    // A new player's intro skipped by its button's two taps; its end loads the first mission, whose player has landed.
    public static void SkipIntro()
    {
        Run(1f);
        var skip = UnityEngine.GameObject.Find("SkipIntroButton").GetComponent<UnityEngine.UI.Button>();
        skip.onClick.Invoke();
        Run(0.6f);
        skip.onClick.Invoke();
        Run(4.5f);
    }

    // The start: the first scene, then the main menu, as Program.Run loads them; the first scene's exceptions (its
    // LiveEventsController asks for tournaments, which this build lacks) are only logged, as in the game.
    public static void OpenMainMenu()
    {
        UnityEngine.EngineHost.RethrowExceptions = false;
        UnityEngine.EngineHost.RegisterScene("MainMenu", Program.CreateMainMenuScene);
        Program.CreateFirstScene();
        UnityEngine.EngineHost.Step(0f);
        TransitionManager.Instance.transitionTo("MainMenu");
        Run(0.1f);
        UnityEngine.EngineHost.RethrowExceptions = true;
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
    readonly System.Globalization.CultureInfo previousCulture = System.Globalization.CultureInfo.CurrentCulture;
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

    // The start's "Game" scene on a save with that many missions completed (and the gear given in the loadout's first
    // slots): the first scene, then the player's current mission, as the galaxy map's play button starts it.
    protected void PlayGame(int completedMissions, params SkillIds[] gear)
    {
        PlayerData save = new PlayerData { highestCompletedLevel = completedMissions - 1 };
        for (int i = 0; i < gear.Length; i++) save.activeSkills[i] = gear[i];
        System.IO.Directory.CreateDirectory(SaveFolder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(SaveFolder, "playerdata.json"), UnityEngine.JsonUtility.ToJson(save));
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
        System.Globalization.CultureInfo.CurrentCulture = previousCulture;
        if (System.IO.Directory.Exists(SaveFolder)) System.IO.Directory.Delete(SaveFolder, true);
    }
}
