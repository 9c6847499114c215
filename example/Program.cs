// Does the host's part: builds a HUD canvas like the game's, adds the plugin, lets the engine call
// Awake and one LateUpdate, and prints where each text was placed.
// Arguments: screen width, screen height, canvas scale factor (defaults 1920 1080 1).
using System;
using System.Globalization;
using ClassicHUD;
using TMPro;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Creates a named text on its own GameObject under the given parent. The tests show the plugin
    /// leaves a text under no canvas in place, so every text here sits below the canvas.
    /// </summary>
    static TMP_Text Text(string name, Transform parent, string text)
    {
        var t = new GameObject(name).AddComponent<TMP_Text>();
        t.transform.parent = parent;
        t.text = text;
        return t;
    }

    /// <summary>
    /// Adds a HUD component that points back at its own text and marks it as a right or a left ammo
    /// counter; exactly one of the two flags is set.
    /// </summary>
    static TMP_Text Ammo(string name, Transform parent, string text, bool right)
    {
        var t = Text(name, parent, text);
        var hud = t.gameObject.AddComponent<HUD>();
        hud.text = t;
        hud.ammoRight = right;
        hud.ammoLeft = !right;
        return t;
    }

    static void Main(string[] args)
    {
        // Parses with the invariant culture so "1.5" reads the same in every locale; a missing
        // argument gives the default, and text that is not a number throws.
        float Arg(int i, float d) => args.Length > i ? float.Parse(args[i], CultureInfo.InvariantCulture) : d;
        // The cast cuts width and height to whole pixels, so 1920.7 becomes 1920.
        Screen.width = (int)Arg(0, 1920);
        Screen.height = (int)Arg(1, 1080);
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        canvas.scaleFactor = Arg(2, 1);

        var pause = new GameObject("PauseManager").AddComponent<PauseManager>();
        pause.minimalFpsText = Text("FPS", canvas.transform, "144 FPS");
        pause.minimalPingText = Text("Ping", canvas.transform, "23 ms");
        pause.minimalistHealthText = Text("Health", canvas.transform, "100");
        var ammo = new GameObject("Ammo").transform;
        ammo.parent = canvas.transform;
        // Starts at 1.5 and is printed after the frame, so the run shows what scale the plugin
        // left on it.
        ammo.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        var texts = new[] { pause.minimalFpsText, pause.minimalPingText, pause.minimalistHealthText,
            Ammo("AmmoLeft", ammo, "12", false), Ammo("AmmoRight", ammo, "30", true), Ammo("AmmoEmpty", ammo, "--", true) };
        // Set before Awake, as the tests also do, so the plugin sees this PauseManager from its
        // first call.
        PauseManager.Instance = pause;

        var plugin = new GameObject("BepInEx").AddComponent<Plugin>();
        plugin.SendMessage("Awake");
        var player = new GameObject("Player").AddComponent<PlayerSetup>();
        // The tests expect the patch installed in Awake to turn this false into true, which
        // hideReceived then shows.
        player.HideHUD(false);
        Time.unscaledDeltaTime = 1f / 60f;
        plugin.SendMessage("LateUpdate");

        Console.WriteLine("HideHUD(false) received: " + player.hideReceived);
        Console.WriteLine("Ammo parent scale: " + ammo.localScale);
        foreach (var t in texts)
        {
            var rt = t.rectTransform;
            Console.WriteLine(t.gameObject.name + " \"" + t.text + "\": position " + rt.position + ", pivot " + rt.pivot + ", size " + rt.sizeDelta
                + ", font size " + t.fontSize + ", font " + (t.font != null ? t.font.name : "default") + ", " + t.color + ", " + t.alignment);
        }
    }
}
