/*
 * Checks the plugin's HUD layout from outside. The constructor builds a canvas holding a
 * PauseManager and the plugin, fixes a 1920 by 1080 screen and half a second per frame, and runs
 * Awake with the console captured. Each test then hangs texts under the canvas or on the
 * PauseManager's fields and calls LateUpdate through Frames. It then asserts the position, pivot,
 * size, font size, alignment and colour the plugin gave them. Expected positions are the 1080p
 * values scaled with the screen, so one layout holds at any resolution.
 */
using System;
using System.IO;
using ClassicHUD;
using TMPro;
using UnityEngine;
using Xunit;

// Each test builds a HUD canvas, adds the plugin and plays the engine's part: Awake, then LateUpdate.
// The engine's state is static, so the tests run one at a time and each switches its canvas off after.
public class PluginTests : IDisposable
{
    private readonly Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
    private readonly PauseManager pause = new GameObject("PauseManager").AddComponent<PauseManager>();
    private readonly Plugin plugin = new GameObject("BepInEx").AddComponent<Plugin>();
    private readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Awake runs with Console.Out swapped for log so tests can read what the plugin printed, and
    /// finally restores the console even if Awake throws. Half a second of unscaled time per frame
    /// makes two frames one second.
    /// </summary>
    public PluginTests()
    {
        pause.transform.parent = canvas.transform;
        plugin.transform.parent = canvas.transform;
        PauseManager.Instance = pause;
        Screen.width = 1920;
        Screen.height = 1080;
        Time.unscaledDeltaTime = 0.5f;
        var console = Console.Out;
        Console.SetOut(log);
        try { plugin.SendMessage("Awake"); }
        finally { Console.SetOut(console); }
    }

    public void Dispose() { canvas.gameObject.SetActive(false); }

    private static TMP_Text Text(Transform parent, string text = "1")
    {
        var t = new GameObject("Text").AddComponent<TMP_Text>();
        t.transform.parent = parent;
        t.text = text;
        return t;
    }

    /// <summary>
    /// Flags the right counter with ammoReloadRight and the left one with ammoLeft, leaving every
    /// other flag at its default.
    /// </summary>
    private TMP_Text Ammo(Transform parent, string text, bool right)
    {
        var t = Text(parent, text);
        var hud = t.gameObject.AddComponent<HUD>();
        hud.text = t;
        if (right) hud.ammoReloadRight = true; else hud.ammoLeft = true;
        return t;
    }

    private void Frames(int n)
    {
        for (int i = 0; i < n; i++) plugin.SendMessage("LateUpdate");
    }

    /// <summary>
    /// Compares within 0.01, so results such as 2152 minus 25.4 pass despite float rounding.
    /// </summary>
    private static void Near(float x, float y, float actualX, float actualY)
    {
        Assert.Equal(x, actualX, 0.01f);
        Assert.Equal(y, actualY, 0.01f);
    }

    /// <summary>
    /// Checks only x and y of the world position; z is ignored.
    /// </summary>
    private static void At(TMP_Text t, float x, float y) { Near(x, y, t.rectTransform.position.x, t.rectTransform.position.y); }

    [Fact]
    public void AwakePatchesHideHudToTrueAndLogsReady()
    {
        var player = new GameObject("Player").AddComponent<PlayerSetup>();
        player.HideHUD(false);
        Assert.True(player.hideReceived);
        Assert.Contains("ClassicHUD by talbevik ready.", log.ToString());
        Assert.DoesNotContain("Error", log.ToString());
    }

    [Fact]
    public void FpsPingTopRightAndHealthTopLeft()
    {
        Screen.width = 3840;
        Screen.height = 2160;
        canvas.scaleFactor = 1.5f;
        var fps = pause.minimalFpsText = Text(canvas.transform);
        var ping = pause.minimalPingText = Text(canvas.transform);
        var health = pause.minimalistHealthText = Text(canvas.transform);
        health.fontSize = 40f;
        Frames(2);

        foreach (var t in new[] { fps, ping })
        {
            Assert.Equal(12f, t.fontSize, 0.01f);
            Assert.Equal(new Vector2(400f, 18f), t.rectTransform.sizeDelta);
            Assert.Equal(new Vector2(1f, 1f), t.rectTransform.pivot);
            Assert.Equal(TextAlignmentOptions.TopRight, t.alignment);
            Assert.Equal(Color.black, t.color);
            Assert.Equal("Arial", t.font.name);
        }
        // At 3840 by 2160 the 1080p offsets double: 1920 minus 8 becomes 3840 minus 16, 1080 minus
        // 4 becomes 2160 minus 8, and ping sits one row of 25.4 below FPS, twice the 12.7 seen at
        // 1080p.
        At(fps, 3824f, 2152f);
        At(ping, 3824f, 2126.6f);
        At(health, 50f, 2140f);
        // The health font ends at four fifths of its size, 40 giving 32; the ammo tests see the
        // default 36 become 28.8 the same way.
        Assert.Equal(32f, health.fontSize, 0.01f);
        Assert.Equal(new Vector2(0f, 1f), health.rectTransform.pivot);
        Assert.Equal(TextAlignmentOptions.TopLeft, health.alignment);
    }

    [Fact]
    public void PingAloneTakesTheTopRowAndAnFpsTextThatWasOffIsSwitchedOn()
    {
        var ping = pause.minimalPingText = Text(canvas.transform);
        Frames(1);
        At(ping, 1912f, 1076f);

        var fps = pause.minimalFpsText = Text(canvas.transform);
        fps.gameObject.SetActive(false);
        // After two frames the FPS text is switched on and takes the top row, pushing ping 12.7
        // down to 1063.3.
        Frames(2);
        Assert.True(fps.gameObject.activeSelf);
        At(fps, 1912f, 1076f);
        At(ping, 1912f, 1063.3f);
    }

    [Fact]
    public void ATextUnderNoCanvasIsNotMoved()
    {
        // A text with no parent has no canvas above it, so the plugin must leave its position as
        // set.
        var health = pause.minimalistHealthText = Text(null);
        health.rectTransform.position = new Vector3(7f, 8f, 0f);
        Frames(1);
        At(health, 7f, 8f);
    }

    [Fact]
    public void AmmoCountersAtTheWeaponsWithTheirParentBackAtUnitScale()
    {
        Screen.width = 2560;
        Screen.height = 1440;
        var parent = new GameObject("Ammo").transform;
        parent.parent = canvas.transform;
        parent.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        var left = Ammo(parent, "12", false);
        var right = Ammo(parent, "30", true);
        Frames(2);

        Assert.Equal(Vector3.one, parent.localScale);
        // These are the 1080p values scaled by 1440 over 1080: left at 200 by 200, right at x
        // 1735, size 400 by 200.
        At(left, 266.67f, 266.67f);
        At(right, 2313.33f, 266.67f);
        foreach (var t in new[] { left, right })
        {
            Assert.Equal(28.8f, t.fontSize, 0.01f);
            Near(533.33f, 266.67f, t.rectTransform.sizeDelta.x, t.rectTransform.sizeDelta.y);
            Assert.Equal(new Vector2(0.5f, 0.5f), t.rectTransform.pivot);
            Assert.Equal(TextAlignmentOptions.Center, t.alignment);
            Assert.Equal(new Color(0.43137255f, 0.41568628f, 0.4117647f, 1f), t.color);
        }
    }

    [Fact]
    public void AnEmptyAmmoCounterIsTransparent()
    {
        // Both are right-hand counters with the same setup, so the alpha differs only because "--"
        // is the empty text.
        var empty = Ammo(canvas.transform, "--", true);
        var full = Ammo(canvas.transform, "30", true);
        Frames(1);
        Assert.Equal(0f, empty.color.a);
        Assert.Equal(1f, full.color.a);
    }

    [Fact]
    public void ACounterAddedLaterIsPlacedAtTheRescanOneUnscaledSecondOn()
    {
        // With 0.5 s per frame, a counter added after the first frame is still at the origin after
        // the second and is placed at 200, 200 on the third.
        Frames(1);
        var late = Ammo(canvas.transform, "12", false);
        Frames(1);
        At(late, 0f, 0f);
        Frames(1);
        At(late, 200f, 200f);
    }

    [Fact]
    public void AnInactiveRightGunAmmoIsNotTakenWhileAnActiveLeftOneIs()
    {
        var right = pause.rightGunAmmo = Text(canvas.transform);
        right.gameObject.SetActive(false);
        var left = pause.leftGunAmmo = Text(canvas.transform);
        Frames(1);
        // The inactive right text keeps the stub's default 36, showing the plugin left it alone,
        // while the active left one is resized and placed.
        Assert.Equal(36f, right.fontSize);
        Assert.Equal(28.8f, left.fontSize, 0.01f);
        At(left, 200f, 200f);
    }
}
