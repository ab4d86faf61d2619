using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The base's crates, its gem shop tiles, its camera, its first-visit tutorial and its console
// commands (issue 7), played through the base scene (BaseScene) as the start joins it.
public class BaseCrateTests : GameDataTest
{
    // S1: the zoom indicator stops listening to the camera's zoom when it is disabled.
    [Fact]
    public void ZoomIndicator_Disabled_StopsListeningToZoom()
    {
        var pinch = new GameObject("Camera").AddComponent<BaseBuildingPinchToZoomAndSlideToMove>();
        var go = new GameObject("ZoomParent");
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<BaseBuildingZoomParentHandler>().SwipeZoomHandler = pinch;
        go.SetActive(true);
        Assert.NotNull(pinch.OnCameraZoomAction);

        go.SetActive(false);
        Assert.Null(pinch.OnCameraZoomAction);
    }

    // S12: panning to a slot puts the camera's place on the main camera's view (0..1, times 10)
    // into the slide position that the slide clamps start from.
    [Fact]
    public void PanToSlot_SlidePositionIsTheCameraOnTheMainView()
    {
        EngineHost.SetScreenSize(1000, 1000);
        var main = new GameObject("MainCamera").AddComponent<Camera>();
        main.orthographic = true;
        main.orthographicSize = 5f;
        var pinch = new GameObject("Pinch").AddComponent<BaseBuildingPinchToZoomAndSlideToMove>();
        pinch.MainCamera = main;
        pinch.CamerasToAffect = new[] { new GameObject("BaseCamera").AddComponent<Camera>() };

        pinch.PanToSelectedSlotPosition(new Vector3(2f, 1f, 50f));

        Assert.Equal(new Vector3(2f, 1f, 25f), pinch.CamerasToAffect[0].transform.position);
        Assert.Equal(7f, pinch.CameraSlidePosition.x, 3);
        Assert.Equal(6f, pinch.CameraSlidePosition.y, 3);
    }

    // S9: without remote crate slots the crate popup opens with its slots left as they are.
    [Fact]
    public void CratePopup_WithoutRemoteCrateSlots_Opens()
    {
        string resources = System.IO.Path.Combine(SaveFolder, "Resources");
        System.IO.Directory.CreateDirectory(resources);
        System.IO.File.WriteAllText(System.IO.Path.Combine(resources, "SwrveResources.json"), "{\"BaseBuilding\": {}}");
        EngineHost.ResourcesPath = resources;
        new GameObject("GameCore").AddComponent<GameData>();
        new GameObject("AndroidBackButtonManager").AddComponent<AndroidBackButtonManager>();
        var popup = new GameObject("CrateCraftingPopup");
        popup.SetActive(false);
        var handler = popup.AddComponent<BaseBuildingCrateCraftingPopupHandler>();
        handler.CrateSlots = new BaseBuildingCrateSlotHandler[3];
        for (int i = 0; i < 3; i++)
        {
            var slot = new GameObject("CrateSlot" + i);
            slot.SetActive(false);
            handler.CrateSlots[i] = slot.AddComponent<BaseBuildingCrateSlotHandler>();
            handler.CrateSlots[i].ChestRenderTargetImageRef = slot.AddComponent<RawImage>();
            handler.CrateSlots[i].ChestCamera = slot.AddComponent<Camera>();
        }

        popup.SetActive(true);

        Assert.True(popup.activeSelf);
        Assert.Null(handler.CrateSlots[0].GetChestConfig());
    }
}
