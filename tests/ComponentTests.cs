/*
 * Checks single game components against the engine host, each test starting from the clean menu
 * scene that GameTest sets up. Some tests build their objects by hand, with RectTransforms from
 * UI, and step time with EngineHost.RunFrame. Others start a single-player round and drive it
 * through Run's text commands such as pointer, key, hold, wait and enter. Positions and directions
 * are compared within Near's small tolerance, other floats with an explicit precision or range.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    /// <summary>
    /// Creates the object with a RectTransform so the cast succeeds; SetParent with false keeps
    /// local values, and a null parent leaves the rect at the scene root.
    /// </summary>
    static RectTransform UI(string name, Transform parent = null)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        return rect;
    }

    /// <summary>
    /// Passes when the points lie less than 0.01 world units apart, which absorbs float drift from
    /// frame stepping.
    /// </summary>
    static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 0.01f);

    [Theory]
    [InlineData(false, "Desktop")]
    [InlineData(true, "Mobile")]
    public void PPSelectorPicksThePlatformsProfile(bool mobile, string profile)
    {
        Application.isMobilePlatform = mobile;
        EngineHost.LoadScene("Main");
        Assert.Equal(profile, Get<PostProcessingBehaviour>().profile.name);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerKnownShaderUntilDisposed()
    {
        var factory = new MaterialFactory();
        const string Bloom = "Hidden/Post FX/Bloom";
        var bloom = factory.Get(Bloom);
        Assert.Same(bloom, factory.Get(Bloom));
        Assert.Equal("PostFX - Bloom", bloom.name);
        // An unknown shader name throws on both tries, so a failed lookup leaves nothing behind
        // that a later call could return.
        for (int i = 0; i < 2; i++) Assert.Throws<System.ArgumentException>(() => factory.Get("Hidden/Unknown"));
        factory.Dispose();
        // After Dispose the earlier material compares equal to null as a destroyed object, and the
        // next Get builds a new one.
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get(Bloom));
    }

    [Fact]
    public void TheHudJoystickFollowsTheFingerAndKickButtonIsPressedWhileHeld()
    {
        StartSinglePlayer();
        var stick = Find("Joystick").GetComponent<FixedJoystick>();
        var button = Find("KickButton").GetComponent<FixedButton>();
        var pad = stick.background.position;
        // A press 50 pixels right of the pad's centre reads as Horizontal 0.5.
        Run($"pointer down Joystick {pad.x + 50} {pad.y}");
        Assert.Equal(0.5f, stick.Horizontal, 3);
        // A 300-pixel drag gives exactly 1, so the output is capped however far the finger goes;
        // the kick button is pressed while the stick is still held.
        Run($"pointer drag Joystick {pad.x} {pad.y + 300}", "pointer down KickButton 0 0");
        Assert.Equal(1f, stick.Vertical);
        Assert.True(button.Pressed);
        Run("pointer up Joystick 0 0", "pointer up KickButton 0 0");
        Assert.Equal(Vector2.zero, stick.inputVector);
        Assert.False(button.Pressed);
    }

    [Fact]
    public void AFloatingJoystickAppearsWhereTouchedAndMovesAPlayerExampleAtFullSpeed()
    {
        var stick = UI("Floating").gameObject.AddComponent<FloatingJoystick>();
        var pad = stick.background = UI("Pad", stick.transform);
        pad.sizeDelta = Vector2.one * 200f;
        stick.handle = UI("Handle", pad);
        var walker = new GameObject("Walker").AddComponent<PlayerExample>();
        walker.moveSpeed = 6f;
        walker.joystick = stick;
        EngineHost.RunFrame(1 / 60f);
        // The pad moves to the touch point (500, 300) and shows; the drag to (500, 350) is 50
        // pixels up and reads as Vertical 0.5.
        Run("pointer down Floating 500 300", "pointer drag Floating 500 350");
        Assert.True(pad.gameObject.activeSelf);
        Near(new Vector3(500f, 300f), pad.position);
        Assert.Equal(0.5f, stick.Vertical, 3);
        var from = walker.transform.position;
        Run("wait 1", "pointer up Floating 500 350");
        // Although the stick reads only 0.5, one second at moveSpeed 6 must carry the walker the
        // full 6 units along +Z; releasing hides the pad.
        Near(from + Vector3.forward * 6f, walker.transform.position);
        Assert.False(pad.gameObject.activeSelf);
    }

    [Fact]
    public void TheMenuCameraOrbitsItsTargetAtDistanceLookingAtIt()
    {
        var camera = Find("Main Camera").transform;
        var target = Find("CameraTarget").transform.position;
        // Two samples one second apart: the camera stays 5 units above the target and 20 away
        // horizontally, and the horizontal offset turns by about 10 degrees between them.
        Run("wait 1");
        var first = camera.position - target;
        Run("wait 1");
        var offset = camera.position - target;
        Assert.Equal(5f, offset.y, 2);
        offset.y = first.y = 0f;
        Assert.Equal(20f, offset.magnitude, 2);
        Assert.InRange(Vector3.Angle(first, offset), 9.5f, 10.5f);
        Near((target - camera.position).normalized, camera.forward);
    }

    [Fact]
    public void FixToGroudFollowsItsParentAtDeltaAndFrictionJointSlowsTheBody()
    {
        var parent = new GameObject("Parent").transform;
        var marker = new GameObject("Marker").transform;
        marker.position = new Vector3(2f, 3f, 1f);
        // Keeping the world position under a parent at the origin gives the marker a local offset
        // of (2, 3, 1).
        marker.SetParent(parent, true);
        marker.gameObject.AddComponent<FixToGroud>().Delta = 0.5f;
        var body = new GameObject("Body", typeof(Rigidbody)).GetComponent<Rigidbody>();
        body.gameObject.AddComponent<FrictionJoint3D>().Friction = 0.5f;
        body.velocity = new Vector3(10f, 0f, 0f);
        parent.position = new Vector3(10f, 7f, -4f);
        // After one 0.02 s frame with the parent at (10, 7, -4), the marker is expected at x = 10
        // + 2 and z = -4 + 1 but at height 0.5, the Delta, not 7 + 3; friction 0.5 halves the
        // body's speed from 10 to 5.
        EngineHost.RunFrame(0.02f);
        Near(new Vector3(12f, 0.5f, -3f), marker.position);
        Near(new Vector3(5f, 0f, 0f), body.velocity);
    }

    [Fact]
    public void TheWheelSpinsUpOnUpArrowShowingClampedMotion()
    {
        var wheel = new GameObject("Wheel", typeof(Rigidbody)).AddComponent<ExampleWheelController>();
        wheel.acceleration = 60f;
        var renderer = wheel.motionVectorRenderer = new GameObject("Motion").AddComponent<MeshRenderer>();
        Run("hold UpArrow", "wait 1");
        Assert.Equal(0.25f, renderer.material.GetFloat("_MotionAmount"), 4);
        // Running on after the renderer is destroyed checks the controller copes without it; any
        // exception is collected by EngineHost and fails the test in Dispose.
        UnityEngine.Object.Destroy(renderer);
        Run("wait 0.1");
    }

    [Fact]
    public void TheWaitWheelTurnsClockwiseTwiceASecond()
    {
        Get<MenuManager>().WaitActive(true);
        Run("wait 0.1");
        var wheel = Find("imgWheel").transform;
        var before = wheel.localRotation.eulerAngles.z;
        Run("wait 0.05");
        // The z angle falls 36 degrees in 0.05 s, 720 degrees or two turns per second, and falling
        // z is clockwise; adding 360 before the modulo keeps a wrapped reading positive, e.g.
        // before 10 and after 334 gives (10 - 334 + 360) % 360 = 36.
        Assert.InRange((before - wheel.localRotation.eulerAngles.z + 360f) % 360f, 35.9f, 36.1f);
    }

    [Fact]
    public void TheDiedNoticeShowsWhoIsOutInTheirColourDriftsDownAndGoes()
    {
        StartSinglePlayer();
        var info = Find("GoalTrigger#1").GetComponentInParent<Goal>().Player.PlayerInfo;
        Run("enter GoalTrigger#1 Ball(Clone)");
        var notice = Find("PanelDied(Clone)");
        var text = notice.GetComponentInChildren<Text>();
        Assert.Equal(info.Name + " is out", text.text);
        Assert.Equal(info.Color, text.color);
        var y = notice.transform.position.y;
        Run("wait 1");
        // Precision 0 compares rounded values: the notice sinks about 30 units in the first
        // second, and after 3.1 s in all it is destroyed.
        Assert.Equal(y - 30f, notice.transform.position.y, 0);
        Run("wait 2.1");
        Assert.True(notice == null);
    }

    [Fact]
    public void AUIListMakesARowPerNewIdAndClearDestroysThem()
    {
        var rect = UI("Content");
        var list = rect.gameObject.AddComponent<UIList>();
        var row = UI("Row").gameObject;
        list.ListPrefab = row.AddComponent<UIListEntry>();
        EngineHost.MakePrefab(row);
        foreach (var id in new[] { 4, 9, 4, 2 }) list.AddEntry(new UIList.Entry { id = id });
        var rows = list.GetComponentsInChildren<UIListEntry>();
        // Id 4 arrives twice, so only three rows exist, 110 apart from -10; the content grows to 3
        // × 110 = 330 tall, and the destroyed rows are checked only after a frame.
        Assert.Equal(new[] { -10f, -120f, -230f }, rows.Select(r => ((RectTransform)r.transform).anchoredPosition.y));
        Assert.Equal(330f, rect.sizeDelta.y);
        list.Clear();
        EngineHost.RunFrame(1 / 60f);
        Assert.All(rows, r => Assert.True(r == null));
    }

    [Fact]
    public void DebugFilmKeysToggleFlyCameraAndCanvasFlyFreeOnXZoomHardOnI()
    {
        var gm = StartSinglePlayer();
        var fly = gm.FlyController;
        Run("key P");
        Assert.False(fly.gameObject.activeSelf);
        gm.DebugFilm = true;
        Run("key P", "key U");
        Assert.True(fly.gameObject.activeSelf);
        Assert.False(Get<Canvas>().enabled);
        fly.transform.position = Vector3.up * 100f;
        Run("hold X");
        Near(Vector3.up * 100f, fly.transform.position);
        Run("release X", "key I");
        var watched = gm.Players[fly.WatchingPlayerId].transform.position;
        Assert.Equal(10f, Vector3.Distance(watched, fly.transform.position), 2);
    }

    [Theory]
    [InlineData("btnClassic", "enter GoalTrigger#1 Ball(Clone)")]
    [InlineData("btnBomb", "enter ExplosionRadius#1 Enemy(Clone)")]
    public void DebugImmortableLetsNoGoalOrBombKnockAnyoneOut(string mode, string hit)
    {
        var gm = StartSinglePlayer(mode);
        gm.DebugImmortable = true;
        Run(hit);
        // Bombs are set to explode at once so their blasts fall inside the 1.5 s wait; all 30
        // players still alive shows none was knocked out.
        foreach (var bomb in UnityEngine.Object.FindObjectsOfType<Bomb>()) bomb.TimeToExplode = 0f;
        Run("wait 1.5");
        Assert.Equal(30, gm.PlayersAlive);
    }

    [Fact]
    public void DebugGameSpeedSetsTimeScaleAndRandomSeedOffRepeatsBallSpots()
    {
        var gm = StartSinglePlayer();
        gm.DebugGameSpeed = 0.5f;
        gm.RandomSeed = false;
        // Sorting by x makes the comparison of the two shrinks' ball spots independent of the
        // order of the Balls list.
        Vector3[] Spots() => gm.Balls.Select(b => b.transform.position).OrderBy(p => p.x).ToArray();
        gm.OnShrink();
        var spots = Spots();
        Run("wait 1");
        Assert.Equal(0.5f, Time.timeScale);
        gm.OnShrink();
        Assert.Equal(spots, Spots());
    }
}
