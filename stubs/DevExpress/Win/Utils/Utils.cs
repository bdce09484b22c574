// Stand-in for the vendor's Windows UI helpers (DevExpress.Utils): enums, appearance, shortcuts,
// image collections and argument guards, as the program's forms and objects use them.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum Locations { Default, Left, Top, Right, Bottom }
    public enum ToolTipAnchor { Default, Object, Cursor }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

    /// <summary>A display format: a format string applied with string.Format.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (string.IsNullOrEmpty(FormatString)) return value.ToString();
            return FormatString.Contains("{") ? string.Format(FormatString, value)
                : value is IFormattable f ? f.ToString(FormatString, null) : value.ToString();
        }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>Colours, font and text alignment of a control part.</summary>
    public class AppearanceObject
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    /// <summary>A key combination of an editor button or bar item.</summary>
    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    /// <summary>The serialized images of an image collection (a designer resource).</summary>
    [Serializable]
    public class ImageCollectionStreamer
    {
        public ImageList.ImageCollection Images { get; set; }
    }

    /// <summary>A list of images, kept in a Windows Forms ImageList.</summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        readonly ImageList list = new ImageList();
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container.Add(this); }
        public ImageCollectionImages Images => new ImageCollectionImages(list);
        public Size ImageSize { get => list.ImageSize; set => list.ImageSize = value; }
        public Color TransparentColor { get => list.TransparentColor; set => list.TransparentColor = value; }
        public ImageCollectionStreamer ImageStream
        {
            get => new ImageCollectionStreamer { Images = list.Images };
            set { if (value?.Images != null) foreach (Image image in value.Images) list.Images.Add(image); }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The images of an image collection, by index; naming an image the resources did not bring does nothing.</summary>
    public class ImageCollectionImages
    {
        readonly ImageList list;
        internal ImageCollectionImages(ImageList list) { this.list = list; }
        public int Count => list.Images.Count;
        public Image this[int index] => index >= 0 && index < list.Images.Count ? list.Images[index] : null;
        public void SetKeyName(int index, string name) { if (index < list.Images.Count) list.Images.SetKeyName(index, name); }
    }

    /// <summary>Argument checks.</summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void ArgumentIsNotNullOrEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("The argument is null or empty.", name);
        }

        public static void ArgumentNotNullOrEmpty(string value, string name) => ArgumentIsNotNullOrEmpty(value, name);
    }
}
