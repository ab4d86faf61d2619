// The start: plays Unity's part. In Unity the game starts by loading its first scene, whose objects create the
// game's core; this program creates those objects, loads the main menu as the game does, steps frames at a fixed
// rate and hands each line typed on standard input to the game's developer console. End of input ends it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Program
{
    public const float FrameSeconds = 1f / 30f;

    public static int Main(string[] args)
    {
        Run(Console.In, true, args.Length > 0 ? args[0] : "MainMenu");
        return 0;
    }

    /// <summary>
    /// Runs the game until the input ends; with realTime the frames keep pace with the wall clock. The game loads
    /// firstScene after the first scene, as it loads the main menu; naming another scene plays that one, as Unity's
    /// editor plays the scene that is open.
    /// </summary>
    public static void Run(TextReader input, bool realTime, string firstScene = "MainMenu")
    {
        if (Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") == null)
        {
            EngineHost.ResourcesPath = FindResources();
        }
        EngineHost.RegisterScene("MainMenu", CreateMainMenuScene);
        EngineHost.RegisterScene("Game", GameScene.Create);
        EngineHost.RegisterScene("BaseBuilding", BaseScene.Create);
        CreateFirstScene();
        EngineHost.Step(0f);
        TransitionManager.Instance.transitionTo(firstScene);
        EngineHost.Step(FrameSeconds);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        while (!lines.IsCompleted && !Application.isQuitting)
        {
            string line;
            while (lines.TryTake(out line))
            {
                if (line.Trim().Length > 0)
                {
                    // Like Unity, an exception in a command is logged and the game goes on.
                    try
                    {
                        ConsoleCommandManager.RunConsoleCommand(line);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
            EngineHost.Step(FrameSeconds);
            frames++;
            if (realTime)
            {
                long wait = (long)(frames * FrameSeconds * 1000f) - clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
            }
        }
        if (!Application.isQuitting)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// The first scene: the game's persistent singletons.
    /// </summary>
    public static void CreateFirstScene()
    {
        GameObject core = new GameObject("GameCore");
        // The skills and campaign assets that the scene sets on GameData.
        GameData gameData = core.AddComponent<GameData>();
        gameData.skills = Resources.Load<PioneerSkills>("Config/Skills/PioneerSkills");
        gameData.campaign = Resources.Load<GalaxyCampaign>("Config/Galaxy/GalaxyCampaign");
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.AudioMixerRef = new AudioMixer();
        new GameObject("TransitionManager").AddComponent<TransitionManager>();
        new GameObject("FadeManager").AddComponent<FadeManager>();
        new GameObject("AndroidBackButtonManager").AddComponent<AndroidBackButtonManager>();
        new GameObject("InternetConnectionManager").AddComponent<InternetConnectionManager>();
        new GameObject("PushNotificationsManager").AddComponent<PushNotificationsManager>();
        new GameObject("BlockInputManager").AddComponent<BlockInputManager>();
        new GameObject("SocialManager").AddComponent<SocialManager>();
        new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
        new GameObject("SWIMManager").AddComponent<SWIMManager>();
        new GameObject("ShopManager").AddComponent<ShopManager>();
        new GameObject("ShopOffersManager").AddComponent<ShopOffersManager>();
        new GameObject("LeaderboardController").AddComponent<LeaderboardController>();
        new GameObject("LiveEventsController").AddComponent<LiveEventsController>();
    }

    /// <summary>
    /// The main menu: its settings screen, with the images and buttons the scene sets on it.
    /// </summary>
    public static void CreateMainMenuScene()
    {
        GameObject screen = new GameObject("SettingsScreen");
        screen.SetActive(false);
        SettingsScreenHandler settings = screen.AddComponent<SettingsScreenHandler>();
        settings.soundDisabledImage = CreateImage("SoundDisabled", screen);
        settings.musicDisabledImage = CreateImage("MusicDisabled", screen);
        settings.soundButtonBg = CreateImage("SoundButton", screen);
        settings.musicButtonBg = CreateImage("MusicButton", screen);
        settings.dimmerImage = CreateImage("Dimmer", screen);
        settings.disabledColor = Color.gray;
        settings.buttonBase = new GameObject("ButtonBase");
        settings.buttonBase.AddComponent<RectTransform>();
        settings.buttonBase.transform.SetParent(screen.transform, false);
        settings.syncStateText = new GameObject("SyncState").AddComponent<Text>();
        settings.syncStateText.transform.SetParent(screen.transform, false);
        screen.SetActive(true);
    }

    static Image CreateImage(string name, GameObject parent)
    {
        GameObject image = new GameObject(name);
        image.transform.SetParent(parent.transform, false);
        return image.AddComponent<Image>();
    }

    static string FindResources()
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "001_Swim", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
        return EngineHost.ResourcesPath;
    }
}
