// Stand-in for TextMeshPro (TMPro), which no registry serves: a text's settings, kept as set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal }
    public enum TextAlignmentOptions { TopLeft, TopRight, Center }
    public enum TextOverflowModes { Overflow }

    public class TMP_FontAsset : Object
    {
        /// <summary>
        /// Copies only the font's name into a new asset, whereas the real CreateFontAsset builds a
        /// dynamic font asset with its own atlas and material.
        /// </summary>
        public static TMP_FontAsset CreateFontAsset(Font font) { return new TMP_FontAsset { name = font.name }; }
    }

    /// <summary>
    /// Concrete here so it can be added as a component, unlike the real TMP_Text, which is
    /// abstract; its setters only store values and do no layout.
    /// </summary>
    public class TMP_Text : Graphic
    {
        public string text { get; set; }
        public float fontSize { get; set; } = 36f;
        public TMP_FontAsset font { get; set; }
        public FontStyles fontStyle { get; set; }
        public bool enableAutoSizing { get; set; }
        public Vector4 margin { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; }
    }
}
