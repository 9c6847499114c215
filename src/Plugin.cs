using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClassicHUD
{
    /// <summary>
    /// ClassicHUD - restyles the minimalist HUD texts of Straftat.
    /// FPS and ping are drawn small and black in Arial in the top-right corner,
    /// health sits at the top left, and the ammo counters are placed at fixed
    /// reference positions near the weapons.
    ///
    /// The Arial font is created from the OS at runtime
    /// (Font.CreateDynamicFontFromOSFont("Arial")) and applied to the FPS/ping texts.
    ///
    /// Positions are given in 1920x1080 reference pixels, converted to screen
    /// coordinates and then to world positions on the text's root canvas.
    /// </summary>
    [BepInPlugin("talbevik.straftat.classichud", "ClassicHUD", "2.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        private static ManualLogSource Log;

        // Reference layout in 1920x1080 pixels.
        private const float HealthX = 25f;
        private const float HealthY = 10f;
        private const float HealthScale = 0.8f;  // health text scale
        private const float AmmoScale = 0.8f;
        private const float AmmoLeftX = 200f;
        private const float AmmoLeftY = 880f;    // ammo anchors
        private const float AmmoRightX = 1735f;
        private const float AmmoRightY = 880f;
        private const float InfoFontPx = 9f;     // FPS/ping font size in reference pixels
        private const float InfoMarginX = 8f;     // FPS/ping distance from the right screen edge
        private const float InfoMarginY = 4f;     // top margin before the first FPS/ping row
        private const float InfoLineGap = 1f;

        private TMP_FontAsset arial;
        private bool fontTried;

        // Discovered live text targets.
        private TMP_Text fps, ping, health;
        private readonly List<TMP_Text> ammoL = new List<TMP_Text>();
        private readonly List<TMP_Text> ammoR = new List<TMP_Text>();
        private readonly List<Transform> ammoParents = new List<Transform>();
        // Each text's original fontSize, captured on first sight, so the
        // scale is applied to the same base every frame.
        private readonly Dictionary<TMP_Text, float> baseSize = new Dictionary<TMP_Text, float>();

        private float scanTimer;
        private static readonly Color AmmoColor = new Color(0.43137255f, 0.41568628f, 0.4117647f, 1f);
        private static readonly BindingFlags FieldFlags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        private void Awake()
        {
            Log = this.Logger;
            try
            {
                var harmony = new Harmony("talbevik.straftat.classichud");
                // If patching fails, the error is logged and the HUD layout still runs.
                harmony.Patch(
                    AccessTools.Method(typeof(PlayerSetup), "HideHUD"),
                    prefix: new HarmonyMethod(typeof(Patches), "HideHudPrefix"));
            }
            catch (Exception e) { this.Logger.LogError("Could not patch PlayerSetup.HideHUD: " + e.Message); }
            this.Logger.LogInfo("ClassicHUD by talbevik ready.");
        }

        // --------------------------------------------------------------- discovery

        private static TMP_Text Field(object o, string name)
        {
            var fi = o.GetType().GetField(name, FieldFlags);
            // Returns null when the field is missing or does not hold a TMP_Text.
            return fi != null ? fi.GetValue(o) as TMP_Text : null;
        }

        private static bool Flag(object o, string name)
        {
            var fi = o.GetType().GetField(name, FieldFlags);
            // Returns false when the field is missing or is not a bool.
            return fi != null && fi.FieldType == typeof(bool) && (bool)fi.GetValue(o);
        }

        private void Scan()
        {
            var pause = PauseManager.Instance;
            if (pause == null) return;
            fps = Field(pause, "minimalFpsText");
            ping = Field(pause, "minimalPingText");
            health = Field(pause, "minimalistHealthText");
            // Lists are rebuilt on each scan, so texts that were destroyed or have gone inactive
            // drop out.
            ammoL.Clear();
            ammoR.Clear();
            ammoParents.Clear();

            // Every active HUD component. Texts are routed by the
            // component's own ammo flags; rightGunAmmo/leftGunAmmo are added
            // only while their object is active.
            var comps = UnityEngine.Object.FindObjectsOfType<HUD>();
            for (int c = 0; c < comps.Length; c++)
            {
                var t = Field(comps[c], "text");
                if (t == null) continue;
                bool right = Flag(comps[c], "ammoRight") || Flag(comps[c], "ammoReloadRight");
                bool left = Flag(comps[c], "ammoLeft") || Flag(comps[c], "ammoReloadLeft");
                if (right) ammoR.Add(t);
                if (left) ammoL.Add(t);
                if ((right || left) && comps[c].transform.parent != null)
                    ammoParents.Add(comps[c].transform.parent);
            }
            var rightGun = Field(pause, "rightGunAmmo");
            var leftGun = Field(pause, "leftGunAmmo");
            // The Contains check keeps a text that was already routed by its HUD flags from being
            // listed twice.
            if (rightGun != null && rightGun.gameObject.activeInHierarchy && !ammoR.Contains(rightGun)) ammoR.Add(rightGun);
            if (leftGun != null && leftGun.gameObject.activeInHierarchy && !ammoL.Contains(leftGun)) ammoL.Add(leftGun);
        }

        private void EnsureFont()
        {
            // fontTried limits this to a single attempt, even when creation fails or returns null.
            if (arial != null || fontTried) return;
            fontTried = true;
            try
            {
                Font f = Font.CreateDynamicFontFromOSFont("Arial", 32);
                if (f != null) arial = TMP_FontAsset.CreateFontAsset(f);
            }
            catch (Exception e) { Log.LogWarning("Could not create the Arial font: " + e.Message); }
        }

        // --------------------------------------------------------------- placement

        private void LateUpdate()
        {
            scanTimer -= Time.unscaledDeltaTime;
            // Counts down in unscaled time so rescans continue while the game is paused with a
            // zero time scale. A rescan runs once per second, not every frame.
            if (scanTimer <= 0f) { scanTimer = 1f; Scan(); }
            EnsureFont();

            // Screen pixels per reference pixel (reference height 1080).
            float s = Screen.height / 1080f;

            foreach (var parent in ammoParents)
            {
                // Ammo parents are forced back to unit scale every frame, so AmmoScale in
                // ScaleFont is the only size change applied to their counters.
                if (parent != null && parent.localScale != Vector3.one) parent.localScale = Vector3.one;
            }

            // FPS and ping stacked in the top-right corner, one row each.
            int line = 0;
            if (fps != null) Info(fps, line++, s);
            // Ping takes row 1 when FPS was drawn and row 0 otherwise, because line was only
            // incremented by the FPS call.
            if (ping != null) Info(ping, line, s);
            if (health != null)
            {
                ScaleFont(health, HealthScale);
                Place(health, HealthX, HealthY, false, 0f, 1f, TextAlignmentOptions.TopLeft, 500f, 70f, s, null, false);
            }

            // Ammo counters shrunk, then placed at the fixed weapon positions
            // in the ammo colour.
            foreach (var t in ammoL) ScaleFont(t, AmmoScale);
            foreach (var t in ammoR) ScaleFont(t, AmmoScale);
            foreach (var t in ammoL)
                Place(t, AmmoLeftX, AmmoLeftY, false, 0.5f, 0.5f, TextAlignmentOptions.Center, 400f, 200f, s, AmmoColor);
            foreach (var t in ammoR)
                Place(t, AmmoRightX, AmmoRightY, true, 0.5f, 0.5f, TextAlignmentOptions.Center, 400f, 200f, s, AmmoColor);
        }

        // -------------------------------------------------------------------- helpers

        // Scales a text relative to the font size it had when first seen.
        private void ScaleFont(TMP_Text t, float mul)
        {
            float baseSz;
            if (!baseSize.TryGetValue(t, out baseSz))
            {
                baseSz = t.fontSize;
                baseSize[t] = baseSz;
            }
            float want = baseSz * mul;
            // The tolerance avoids reassigning an equal size every frame.
            if (Mathf.Abs(t.fontSize - want) > 0.01f) t.fontSize = want;
        }

        // True for empty ammo texts made only of dashes, dots or whitespace.
        private static bool IsEmptyAmmo(string str)
        {
            if (string.IsNullOrEmpty(str)) return true;
            foreach (char c in str)
            {
                switch (c)
                {
                    // These are the hyphen, underscore, en dash, em dash, minus sign and period.
                    case '-': case '_': case '\u2013': case '\u2014': case '\u2212': case '.':
                        continue;
                    default:
                        if (!char.IsWhiteSpace(c)) return false;
                        break;
                }
            }
            return true;
        }

        // FPS / ping: always visible, Arial, black, fixed font size, anchored
        // at the top-right corner with one row per line.
        private void Info(TMP_Text t, int line, float s)
        {
            // Place skips inactive objects, so FPS and ping are switched on first to stay always
            // visible.
            if (!t.gameObject.activeSelf) t.gameObject.SetActive(true);
            var canvas = t.canvas != null ? t.canvas.rootCanvas : null;
            if (canvas == null) return;
            // Guards the divisions below against a zero scale factor.
            float cs = Mathf.Max(0.0001f, canvas.scaleFactor);

            if (arial != null && t.font != arial) t.font = arial;
            t.fontStyle = FontStyles.Normal;
            t.enableAutoSizing = false;
            t.margin = Vector4.zero;
            t.color = Color.black;

            // Converts reference pixels to canvas units. At 3840x2160 with a canvas scale factor
            // of 2, s is 2 and the size is 9*2/2 = 9 units, which is 18 screen pixels.
            float size = InfoFontPx * s / cs;
            if (Mathf.Abs(t.fontSize - size) > 0.01f) t.fontSize = size;

            // Rows are 12.7 reference pixels apart, so row 0 sits at 4 and row 1 at 16.7 from the
            // top.
            float ry = InfoMarginY + line * 12.7f;
            Place(t, InfoMarginX, ry, true, 1f, 1f, TextAlignmentOptions.TopRight, 300f, 13.5f, s, null, true);
        }

        /// <summary>
        /// Sets alignment, pivot and size of a text and moves it to a screen
        /// position given in reference pixels. rx is measured from the left
        /// edge, or from the right edge of a 1920-wide reference when fromRight
        /// is set; in margin mode rx is the distance from the right screen edge.
        /// ry is measured down from the top of the screen. When a colour is
        /// given, it is applied with zero alpha for empty ammo texts.
        /// </summary>
        private void Place(TMP_Text t, float rx, float ry, bool fromRight,
                           float pivX, float pivY, TextAlignmentOptions al,
                           float w, float h, float s, Color? col, bool marginMode = false)
        {
            if (t == null || !t.gameObject.activeInHierarchy) return;
            var canvas = t.canvas != null ? t.canvas.rootCanvas : null;
            if (canvas == null) return;
            float cs = Mathf.Max(0.0001f, canvas.scaleFactor);

            t.alignment = al;
            t.enableWordWrapping = false;
            t.overflowMode = TextOverflowModes.Overflow;

            if (col.HasValue)
            {
                var c = col.Value;
                // Empty counters are hidden through alpha rather than deactivated, so they stay
                // active. Scan and the activeInHierarchy check here still pick them up.
                if (IsEmptyAmmo(t.text)) c.a = 0f;
                if (t.color != c) t.color = c;
            }

            var rt = t.rectTransform;
            // Centred anchors make sizeDelta equal to the rect size, and the position is set
            // directly in world space afterwards.
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(pivX, pivY);
            // Width and height are given in reference pixels and are divided by the scale factor
            // to get canvas units.
            rt.sizeDelta = new Vector2(w * s / cs, h * s / cs);

            float screenX;
            if (marginMode)
                screenX = Screen.width - rx * s;
            else
                screenX = fromRight ? Screen.width - (1920f - rx) * s : rx * s;
            // Unity screen y grows upward, so a distance from the top is subtracted from the
            // screen height.
            float screenY = Screen.height - ry * s;
            var canvasRt = canvas.transform as RectTransform;
            // Screen-space overlay canvases need a null camera for the conversion.
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            Vector3 world;
            // If the point cannot be mapped onto the canvas plane, the text keeps its previous
            // position.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(canvasRt, new Vector2(screenX, screenY), cam, out world))
                rt.position = world;
        }
    }

    // Harmony patches applied in Plugin.Awake.
    internal static class Patches
    {
        /// <summary>
        /// __0 binds the first parameter of HideHUD by position.
        /// </summary>
        public static void HideHudPrefix(ref bool __0)
        {
            // Always pass true as the first argument of PlayerSetup.HideHUD.
            __0 = true;
        }
    }
}
