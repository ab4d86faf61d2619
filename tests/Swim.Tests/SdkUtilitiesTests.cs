using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class CoroutineHost : MonoBehaviour { }

public class SdkUtilitiesTests
{
    // E1: the shared General waits follow scaled game time (and can be reused back to back);
    // the Realtime waits ignore Time.timeScale.
    [Fact]
    public void CoroutineWaits_GeneralFollowsTimeScale_RealtimeIgnoresIt()
    {
        TestScene.Fresh();
        var host = new GameObject("host").AddComponent<CoroutineHost>();
        bool generalDone = false, realtimeDone = false;
        IEnumerator General() { yield return CoroutineUtils.General.WaitFor500Ms; yield return CoroutineUtils.General.WaitFor500Ms; generalDone = true; }
        IEnumerator Realtime() { yield return CoroutineUtils.Realtime.WaitFor1000Ms; realtimeDone = true; }
        Time.timeScale = 0.5f;
        host.StartCoroutine(General());
        host.StartCoroutine(Realtime());

        TestScene.Run(0.75f, 0.25f);
        Assert.False(realtimeDone);
        TestScene.Run(0.5f, 0.25f);    // 1.25 s real, 0.625 s game
        Assert.True(realtimeDone);
        Assert.False(generalDone);
        TestScene.Run(0.5f, 0.25f);    // 1.75 s real, 0.875 s game
        Assert.False(generalDone);
        TestScene.Run(0.5f, 0.25f);    // 2.25 s real, 1.125 s game
        Assert.True(generalDone);
    }

    // E3: triangles whose (rotated) normal is more than 110 degrees from cameraFacing are removed,
    // several at once without disturbing the others; the GameObject overload only works while
    // culling is toggled on.
    [Theory]
    [InlineData(0f, new[] { 0, 1, 2, 0, 1, 2 })]
    [InlineData(180f, new[] { 0, 2, 1, 0, 2, 1 })]
    public void BackfaceCulling_DropsTrianglesFacingAway(float yRotation, int[] expected)
    {
        TestScene.Fresh();
        var go = new GameObject("model");
        go.transform.rotation = Quaternion.Euler(0f, yRotation, 0f);
        var mesh = go.AddComponent<MeshFilter>().mesh;
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) };
        // Normals +z, -z, -z, +z.
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 1, 0, 2, 1, 0, 1, 2 };
        var towardCamera = new Vector3(0, 0, 1);

        BackfaceCullingUtility.CullBackFacingTriangles(go, towardCamera);
        Assert.Equal(12, go.GetComponent<MeshFilter>().mesh.triangles.Length);

        BackfaceCullingUtility.ToggleCullingEnabled();
        try { BackfaceCullingUtility.CullBackFacingTriangles(go, towardCamera); }
        finally { BackfaceCullingUtility.ToggleCullingEnabled(); }
        Assert.Equal(expected, go.GetComponent<MeshFilter>().mesh.triangles);
    }

    // Breadcrumbs are joined with spaces, a null argument keeping an empty slot; keys are
    // sent as their ToString form.
    [Fact]
    public void Crashlytics_JoinsBreadcrumbsAndStringifiesKeys()
    {
        TestScene.Fresh();
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            CrashlyticsHelper.Log("hp", 5, null, "end");
            CrashlyticsHelper.SetKeyValue("level", 12);
        }
        finally { Console.SetOut(previous); }
        Assert.Contains("[Crashlytics] hp 5  end", output.ToString());
        Assert.Contains("[Crashlytics] level = 12", output.ToString());
    }

    // QA SDK (VGRATSDK and 001 peltavik): a button's screen rect is measured from the top-left
    // of the screen, for overlay canvases and camera canvases, its centre normalised to the
    // screen; a null name falls back to the object's name.
    [Theory]
    [InlineData(RenderMode.ScreenSpaceOverlay, null, 150f, 1595f, "Play")]
    [InlineData(RenderMode.ScreenSpaceCamera, "", 690f, 635f, "")]
    public void QaButtonFromTransform_GivesTopLeftScreenRect(RenderMode mode, string name, float x, float y, string expectedName)
    {
        TestScene.Fresh();
        var camera = new GameObject("cam").AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 960f;
        camera.transform.position = new Vector3(0, 0, -10);
        var canvasGo = new GameObject("canvas");
        canvasGo.AddComponent<RectTransform>();
        var canvas = canvasGo.AddComponent<Canvas>();
        canvas.renderMode = mode;
        canvas.worldCamera = camera;
        var buttonGo = new GameObject("Play");
        var rt = buttonGo.AddComponent<RectTransform>();
        rt.SetParent(canvasGo.transform);
        rt.sizeDelta = new Vector2(100, 50);
        rt.position = new Vector3(200, 300, 0);

        var expectedRect = new Rect(x, y, 100, 50);
        var expectedCenter = new Vector2((x + 50) / 1080f, (y + 25) / 1920f);
        var a = peltavik.Button.FromTransform(rt, name, "id7");
        var b = VGRATSDK.Button.FromTransform(rt, name, "id7");
        foreach (var (rect, center, n, id) in new[] { (a.PositionRect, a.Center, a.Name, a.Id), (b.PositionRect, b.Center, b.Name, b.Id) })
        {
            Assert.Equal(expectedRect.x, rect.x, 3);
            Assert.Equal(expectedRect.y, rect.y, 3);
            Assert.Equal(100f, rect.width, 3);
            Assert.Equal(50f, rect.height, 3);
            Assert.Equal(expectedCenter.x, center.x, 4);
            Assert.Equal(expectedCenter.y, center.y, 4);
            Assert.Equal(expectedName, n);
            Assert.Equal("id7", id);
        }
    }

    static string Logged(Action action)
    {
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(previous); }
        return output.ToString();
    }

    // The support page opens (Application.OpenURL logs it) at the address given to Initialize,
    // with the app id of the SDK's settings, the SDK's account and device, Swrve's user id, the
    // escaped device model, the store code (Google Play: 1) and the game version.
    [Fact]
    public void CustomerSupport_OpensThePageWithItsParameters()
    {
        TestScene.Fresh();
        var swrve = new GameObject("SwrveComponent").AddComponent<SwrveComponent>();
        var support = new GameObject("Support").AddComponent<VGPlugins.VGCustomerSupport.VGCustomerSupport>();
        support.Initialize("http://localhost/help");
        var settings = ScriptableObject.CreateInstance<Swim.Social.ConfigurableSDKSettings>();
        settings.AppId = 42;
        var sdk = Swim.Social.SocialSDK.Instance;
        sdk.Setup(settings);
        try
        {
            Assert.Contains("Application.OpenURL: http://localhost/help?appid=42&aid=" + sdk.AccountID + "&did=" + sdk.DeviceID
                + "&sid=" + swrve.SDK.UserId + "&dm=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&osn=android&osv="
                + SystemInfo.operatingSystem + "&storeid=1&gv=" + Application.version, Logged(support.OpenSupportSite));
        }
        finally { sdk.CleanUp(); }
    }

    // The push notifications manager registers the game's listener with Swrve; a notification
    // (received while running, or opened from) hands its "_sd" link to the Deeplink, which opens its screen.
    [Fact]
    public void PushNotification_DeepLinkOpensItsScreen()
    {
        TestScene.Fresh();
        var swrve = new GameObject("SwrveComponent").AddComponent<SwrveComponent>();
        new GameObject("PushNotificationsManager").AddComponent<PushNotificationsManager>();
        var deeplink = new GameObject("Deeplink").AddComponent<Deeplink>();
        var panel = new GameObject("DailyRewards");
        panel.SetActive(false);
        deeplink.targets.Add(new Deeplink.Target { link = "menudailyrewards", panel = panel });
        EngineHost.Step(0f);

        swrve.NotificationReceived(new Dictionary<string, object> { { "_sd", "menudailyrewards" } });
        Assert.True(panel.activeSelf);
        panel.SetActive(false);
        swrve.OpenedFromPushNotification(new Dictionary<string, object> { { "_sd", "menudailyrewards" } });
        Assert.True(panel.activeSelf);
    }

    // The file at the download address (served here, 1 MB taking over 1 s) is
    // downloaded into the data folder and deleted; the speed kept is 1 MB over the time, in MB/s.
    // Nothing reads the kept speeds, so the test reads the list.
    [Fact]
    public void NetworkSpeedTest_DownloadsIntoTheDataFolderAndKeepsMBps()
    {
        TestScene.Fresh();
        var now = DateTime.Now;
        string file = Path.Combine(Application.persistentDataPath, now.Ticks.ToString());
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string address = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(address);
        server.Start();
        bool inDataFolder = false;
        var serving = System.Threading.Tasks.Task.Run(() =>
        {
            var response = server.GetContext().Response;
            var half = new byte[512 * 1024];
            response.ContentLength64 = 2 * half.Length;
            response.OutputStream.Write(half, 0, half.Length);
            Thread.Sleep(1000);
            inDataFolder = File.Exists(file);
            response.OutputStream.Write(half, 0, half.Length);
            response.Close();
        });
        string previous = NetworkSpeedTest.DownloadAddress;
        NetworkSpeedTest.DownloadAddress = address + "file.bin";
        try { NetworkSpeedTest.MeasureNetworkSpeed(now); serving.Wait(); }
        finally { NetworkSpeedTest.DownloadAddress = previous; server.Stop(); }

        var speeds = (List<KeyValuePair<int, double>>)typeof(NetworkSpeedTest).GetField("internetSpeed", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.True(inDataFolder);
        Assert.False(File.Exists(file));
        Assert.Equal(now.Hour, speeds.Last().Key);
        Assert.InRange(speeds.Last().Value, 0.25, 1.0);
    }

    // The count comes from the cpuN folders of /sys, on this Linux machine too;
    // the frequency from the cores' cpufreq files (kHz), or where a core has none, from the
    // system's own figure (MHz).
    [Fact]
    public void CPUInfo_CountsTheSysfsCpusAndGivesTheirFrequency()
    {
        TestScene.Fresh();
        int cpus = Directory.GetDirectories("/sys/devices/system/cpu", "cpu*").Count(d => int.TryParse(Path.GetFileName(d).Substring(3), out _));
        var counted = new CPUInfo.InfoData();
        Assert.True((bool)typeof(CPUInfo).GetMethod("GetCPUCountAndroidSpecific", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { counted }));
        Assert.Equal(cpus, counted.CPUCount);
        Assert.Equal(cpus, CPUInfo.Info.CPUCount);
        var maxFreqs = Enumerable.Range(0, cpus).Select(i => "/sys/devices/system/cpu/cpu" + i + "/cpufreq/cpuinfo_max_freq").ToList();
        long expected = maxFreqs.All(File.Exists) ? maxFreqs.Max(f => long.Parse(File.ReadAllText(f).Trim())) * 1000 : SystemInfo.processorFrequency * 1000000L;
        Assert.Equal(expected, CPUInfo.Info.CPUFreqHz);
    }
}
