using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    // KeepVerticalPosition: y snaps back to the target height; x and z stay free.
    [Fact]
    public void KeepVerticalPosition_SnapsHeightOnly()
    {
        TestScene.Fresh();
        var go = new GameObject("drone");
        go.AddComponent<KeepVerticalPosition>().TargetYPosition = 1f;
        go.transform.position = new Vector3(3, 5, 7);
        EngineHost.Step(0.1f);
        Assert.Equal(new Vector3(3, 1, 7), go.transform.position);
    }

    // Lava splashes: a splash is switched on once more than the drawn delay has passed.
    [Fact]
    public void LavaSplash_FiresAfterDelay()
    {
        TestScene.Fresh();
        var splash = new GameObject("splash").AddComponent<ParticleSystem>();
        splash.gameObject.SetActive(false);
        var go = new GameObject("lava");
        go.SetActive(false);
        var generator = go.AddComponent<VFX_lavaSplashGenerator>();
        TestScene.Set(generator, "lavaSplashEffect", new[] { splash });
        TestScene.Set(generator, "minDelay", 2);
        TestScene.Set(generator, "maxDelay", 2);
        go.SetActive(true);

        TestScene.Run(2.5f, 0.5f);     // Start at 0.5 s; exactly 2 s later is not yet "more than"
        Assert.False(splash.gameObject.activeSelf);
        TestScene.Run(0.5f, 0.5f);
        Assert.True(splash.gameObject.activeSelf);
    }

    // SelectionCircle: the first Select shows it at once (animateFirstTime off); Deselect fades
    // it out and deactivates it; a later Select grows it back from 1.3 and fades it in.
    [Fact]
    public void SelectionCircle_ShowHideCycle()
    {
        TestScene.Fresh();
        var go = new GameObject("circle");
        go.SetActive(false);
        var image = go.AddComponent<Image>();
        var circle = go.AddComponent<SelectionCircle>();

        circle.Select();
        Assert.True(go.activeSelf);
        Assert.Equal(Vector3.one, go.transform.localScale);

        circle.Deselect();
        TestScene.Run(0.5f);
        Assert.False(go.activeSelf);
        Assert.Equal(0f, image.color.a, 3);

        circle.Select();
        Assert.True(go.activeSelf);
        Assert.Equal(1.3f, go.transform.localScale.x, 3);
        TestScene.Run(0.7f);
        Assert.Equal(1f, go.transform.localScale.x, 3);
        Assert.Equal(1f, image.color.a, 3);
    }

    // ObjectiveArrow: distance to the objective on the ground plane; infinity once the target
    // is gone.
    [Fact]
    public void ObjectiveArrow_MeasuresGroundDistance()
    {
        TestScene.Fresh();
        var arrow = MakeArrow();
        var target = new GameObject("objective");
        target.transform.position = new Vector3(3, 10, 4);

        arrow.setTargetObjective(target.transform);
        EngineHost.Step(0.1f);
        Assert.Equal(5f, arrow.DistanceFromObjective, 4);

        UnityEngine.Object.Destroy(target);
        EngineHost.Step(0.1f);
        EngineHost.Step(0.1f);
        Assert.True(float.IsPositiveInfinity(arrow.DistanceFromObjective));
    }

    // ObjectiveArrow reminder: the pulse (particle burst) plays only while ShouldRemind is set.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ObjectiveArrow_RemindsOnlyWhenAsked(bool remind)
    {
        TestScene.Fresh();
        var arrow = MakeArrow();
        arrow.ShouldRemind = remind;
        arrow.setTargetObjective(new GameObject("objective").transform);
        TestScene.Run(2f, 0.1f);
        Assert.Equal(remind, arrow.GetComponent<ParticleSystem>().isPlaying);
    }

    static ObjectiveArrow MakeArrow()
    {
        var go = new GameObject("arrowRoot");
        go.SetActive(false);
        go.AddComponent<ParticleSystem>();
        var image = new GameObject("arrow");
        image.AddComponent<RectTransform>();
        image.AddComponent<Image>();
        var arrow = go.AddComponent<ObjectiveArrow>();
        arrow.objectiveArrow = image.GetComponent<RectTransform>();
        go.SetActive(true);
        return arrow;
    }

    // LaserPulsation: width = base x (1 + sin((t + cos t) x Speed) x Size).
    [Fact]
    public void LaserPulsation_PulsesWidthAroundBase()
    {
        TestScene.Fresh();
        var go = new GameObject("laser");
        go.AddComponent<LineRenderer>().widthMultiplier = 2f;
        go.AddComponent<LaserPulsation>();
        EngineHost.Step(0.5f);
        double t = Time.time;
        double expected = 2 * (1 + Math.Sin((t + Math.Cos(t)) * 10) * 0.3);
        Assert.Equal(expected, go.GetComponent<LineRenderer>().widthMultiplier, 3);
    }
}
