using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BaseBuildingTests
{
    // Flying currency: the popup shows "+amount", flies to the currency target through its
    // three stages, hands the amount to OnTrasportCompleteAction and parks off screen; without
    // a target nothing happens.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FlyToTopbar_DeliversAmountAtEnd(bool hasTarget)
    {
        TestScene.Fresh();
        var go = new GameObject("popup");
        go.SetActive(false);
        var fly = go.AddComponent<BaseBuildingFlyToTopbarHandler>();
        var text = new GameObject("amount").AddComponent<Text>();
        text.transform.SetParent(go.transform);
        fly.ResourceAmountText = text;
        if (hasTarget)
        {
            fly.CurrencyFlyTarget = new GameObject("crystalsIcon");
            fly.CurrencyFlyTarget.transform.position = new Vector3(50, 60, 0);
        }
        int delivered = -1;
        fly.OnTrasportCompleteAction = amount => delivered = amount;

        fly.SetResourceAmount(50);
        fly.Animate();
        Assert.Equal("+50", text.text);
        TestScene.Run(1.2f);
        Assert.Equal(-1, delivered);
        TestScene.Run(0.6f);

        Assert.Equal(hasTarget ? 50 : -1, delivered);
        Assert.Equal(hasTarget, go.activeSelf);
        if (hasTarget) Assert.Equal(new Vector3(-1000, -1000, 0), go.transform.position);
    }

    // Crystal progress: the value is the fill fraction of the fill Image; no Image, no change.
    [Fact]
    public void CrystalProgress_SetsFillFraction()
    {
        TestScene.Fresh();
        var handler = new GameObject("progress").AddComponent<BaseBuildingCrystalProgressHandler>();
        handler.CrystalsProgressFill = new GameObject("fill");
        handler.SetProgress(0.25f);
        var image = handler.CrystalsProgressFill.AddComponent<Image>();
        handler.SetProgress(0.25f);
        Assert.Equal(0.25f, image.fillAmount);
    }

    // Base fog: follows the camera in x and y while staying at offsetZ in its parent's space.
    [Fact]
    public void Fog_TracksCameraAtFixedDepth()
    {
        TestScene.Fresh();
        var parent = new GameObject("world");
        parent.transform.position = new Vector3(0, 0, 5);
        var fog = new GameObject("fog").AddComponent<BaseFogHelper>();
        fog.transform.SetParent(parent.transform);
        fog.camera = new GameObject("camera").transform;
        fog.camera.position = new Vector3(1, 2, 3);
        fog.offsetZ = -10f;
        EngineHost.Step(0.1f);
        Assert.Equal(new Vector3(1, 2, -5), fog.transform.position);
    }

    // Enable animation: on enable the chosen object (or this one when none) jumps to 2.5x and
    // springs back to 1.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EnableAnimation_ScalesChosenObjectBack(bool separateTarget)
    {
        TestScene.Fresh();
        var go = new GameObject("building");
        go.SetActive(false);
        var anim = go.AddComponent<BaseBuildingEnableAnimation>();
        var target = separateTarget ? new GameObject("model") : go;
        if (separateTarget) anim.ObjectToAnimate = target;
        go.SetActive(true);

        Assert.Equal(2.5f, target.transform.localScale.x, 3);
        if (separateTarget) Assert.Equal(Vector3.one, go.transform.localScale);
        TestScene.Run(0.4f);
        Assert.Equal(1f, target.transform.localScale.x, 3);
    }
}
