using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// The developer tools: the ads debug overlay and the keyboard skill shortcuts.
public class DebugToolsTests : GameDataTest
{
    // Once a host adds it, the overlay draws each frame; with no ads manager (its right column threw)
    // CREATE MANAGER makes one; an interstitial finds no fill, and the environment buttons set the manager's unit ids.
    [Fact]
    public void AdsOverlayCreatesTheManagerFindsNoFillAndSwitchesUnitIds()
    {
        AdsDebugGUI overlay = new GameObject("AdsDebug").AddComponent<AdsDebugGUI>();
        System.Action draw = () => EngineHost.Step(0.05f);

        draw();
        Assert.Contains("CREATE MANAGER", EngineHost.GUIButtons);
        Assert.Null(AdvertisementManager.Instance);
        EngineHost.PressGUIButton("CREATE MANAGER");
        draw();
        Assert.NotNull(AdvertisementManager.Instance);

        EngineHost.PressGUIButton("Show Interstitial");
        draw();
        Assert.Equal("Interstitial NOT sucess", typeof(AdsDebugGUI).GetField("result", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(overlay));

        EngineHost.PressGUIButton("Use Prod Env");
        draw();
        Assert.Equal("YOUR_PROD_INTERSTITIAL_UNIT_ID", AdvertisementManager.AndroidInterstitialUnitID);
        EngineHost.PressGUIButton("Use Test Env");
        draw();
        Assert.Equal("YOUR_TEST_ANDROID_APP_ID", AdvertisementManager.AndroidAppId);
        Assert.Equal("YOUR_TEST_REWARDED_UNIT_ID", AdvertisementManager.AndroidRewardedUnitID);
        Assert.Equal("YOUR_TEST_INTERSTITIAL_UNIT_ID", AdvertisementManager.AndroidInterstitialUnitID);
    }

    // A and S released in one frame: A's unassigned button is skipped (it threw) and S
    // activates the second skill slot, which starts its cooldown.
    [Fact]
    public void KeySActivatesTheSecondSkillSlotAndAnUnassignedButtonIsSkipped()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.skills = Resources.Load<PioneerSkills>("Config/Skills/PioneerSkills");
        new GameObject("AudioManager").AddComponent<AudioManager>().AudioMixerRef = new AudioMixer();
        GameObject player = new GameObject("Player");
        player.SetActive(false);
        player.AddComponent<PlayerHealthHandler>().healthBase = 100;
        player.AddComponent<PlayerSkillsData>();
        player.SetActive(true);
        GameObject crate = EngineHost.CreatePrefab("WeaponCrate");
        crate.AddComponent<EquipWeapon>();
        EngineHost.SetResource("Prefabs/Skills/" + SkillIds.PLAYER_SKILL_AIR_STRIKE, crate);
        ListConfig<SkillSpecs, SkillIds>.createPools(null);

        KeyboardInput keys = new GameObject("KeyboardInput").AddComponent<KeyboardInput>();
        keys.skillActionNr2 = new GameObject("SkillButton2").AddComponent<Button>();
        SkillSlot slot = keys.skillActionNr2.gameObject.AddComponent<SkillSlot>();
        slot.playerHealthHandler = player.GetComponent<HealthHandler>();
        slot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_AIR_STRIKE), player);
        EngineHost.Step(0.05f);
        Assert.False(slot.isInCooldown());

        foreach (KeyCode key in new[] { KeyCode.A, KeyCode.S })
        {
            EngineHost.SetKey(key, true);
            EngineHost.SetKey(key, false);
        }
        EngineHost.Step(0.05f);
        Assert.True(slot.isInCooldown());
    }

    // Through the Game scene: its KeyboardInput holds the HUD's three skill buttons, and keys A, S and D, released,
    // start the slots' shipped gear one by one (each slot goes into cooldown).
    [Fact]
    public void KeysASAndDUseTheGameScenesThreeSkills()
    {
        EngineHost.RethrowExceptions = false;
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        GameData.Instance.startFirstLevel();
        TestScene.SkipIntro();
        SkillSlot[] slots = LevelController.Instance.getSlots();

        KeyCode[] keys = { KeyCode.A, KeyCode.S, KeyCode.D };
        for (int i = 0; i < keys.Length; i++)
        {
            Assert.False(slots[i].isInCooldown());
            EngineHost.SetKey(keys[i], true);
            EngineHost.SetKey(keys[i], false);
            EngineHost.Step(0.05f);
            Assert.True(slots[i].isInCooldown());
        }
    }
}
