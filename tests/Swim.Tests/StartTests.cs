/*
 * Tests the game's start path on the temp save folder set up by GameDataTest: the first scene, the
 * switch to the main menu and its settings screen, a restart, and console input fed to
 * Program.Run. EngineHost.Reset stands in for a restart, after which a new GameData must see what
 * was saved before.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start (Program) and the main menu's settings screen, with the player's data in a temp folder.
public class StartTests : GameDataTest
{
    public StartTests()
    {
        // The first scene's LiveEventsController asks for tournaments, which this build lacks: logged, as in the game.
        EngineHost.RethrowExceptions = false;
    }

    [Fact]
    public void SettingsScreenTogglesSoundAndMusicSavesThemAndLogsItsSocialLinks()
    {
        SettingsScreenHandler settings = null;
        EngineHost.RegisterScene("MainMenu", Program.CreateMainMenuScene);
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            settings = UnityEngine.Object.FindObjectOfType<SettingsScreenHandler>();
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        TransitionManager.Instance.transitionTo("MainMenu");
        TestScene.Run(0.1f);
        // The settings screen starts hidden, so openSettings must come before the toggles.
        Assert.False(settings.gameObject.activeSelf);

        settings.openSettings();
        settings.toggleSounds();
        Assert.True(settings.soundDisabledImage.gameObject.activeSelf);
        Assert.Equal(Color.gray, settings.soundButtonBg.color);
        Assert.False(settings.musicDisabledImage.gameObject.activeSelf);
        settings.toggleMusic();
        Assert.True(settings.musicDisabledImage.gameObject.activeSelf);
        // Sound is toggled twice and ends enabled, while music is toggled once and ends disabled,
        // which is what the reloaded data must show.
        settings.toggleSounds();
        Assert.False(settings.soundDisabledImage.gameObject.activeSelf);
        Assert.NotEqual(Color.gray, settings.soundButtonBg.color);

        // The social links are only written to the console, so it is captured here; the finally
        // block restores it even if a call throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            settings.openFacebook();
            settings.openTwitter();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("http://www.facebook.com", log.ToString());
        Assert.Contains("http://www.twitter.com", log.ToString());

        // Reset drops every scene object, so the GameData below must take its settings from the
        // save.
        EngineHost.Reset();
        GameData reloaded = new GameObject("GameCore").AddComponent<GameData>();
        Assert.True(reloaded.isSoundEnabled());
        Assert.False(reloaded.isMusicEnabled());
    }

    [Fact]
    public void PlayersDataSurvivesARestartOfTheStart()
    {
        Program.Run(new StringReader(""), false);
        GameData.Instance.addCoins(250, "test", false);
        GameData.Instance.savePlayerData();

        EngineHost.Reset();
        Program.Run(new StringReader(""), false);
        Assert.Equal(250, GameData.Instance.getCoins());
    }

    [Fact]
    public void ConsoleCommandTypedAtTheStartLiftsEventWeaponRequirements()
    {
        LiveEvent flamerEvent = new LiveEvent { requiredWeaponName = "WEAPON_PLAYER_FLAMER", requiredWeaponLevel = 3 };
        // The command arrives as typed input and must lift the event's level-3 flamer requirement
        // for the check to pass.
        Program.Run(new StringReader("eventWepReq 0\n"), false);
        Assert.True(LiveEventsController.Instance.isWeaponRequirementsMet(flamerEvent));
    }
}
