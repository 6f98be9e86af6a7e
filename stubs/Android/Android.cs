// Stand-in for the Android platform, as far as Timely's Android head (Timely.Droid) and its
// MainActivity call it, for Timely's stand-in device (stubs/Device). Numeric values are Android's own.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>The ids are constants already; there is no library to renumber them for.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always Q (29), whoever asks; Android reports the device's own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public class Bundle
    {
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// Both are fixed at 2; on Android they follow the screen's density, and ScaledDensity also
        /// follows the user's font scale.
        /// </summary>
        public float Density => 2;
        public float ScaledDensity => 2;
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode
    {
        NightNo = 0x10,
        NightYes = 0x20,
        NightMask = 0x30
    }

    public class Configuration
    {
        public UiMode UiMode { get; set; } = UiMode.NightNo;
    }

    public class Resources
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>One display and configuration for the whole device, as Resources.System.</summary>
        public Resources Resources => Resources.System;

        /// <summary>The app's private data folder; the device sets it.</summary>
        public Java.IO.File FilesDir { get; set; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public static class Application
    {
        /// <summary>The context of the running app, set when Forms starts.</summary>
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>The view that takes key events.</summary>
        public View CurrentFocus { get; internal set; }

        /// <summary>Called by the system (the device) to create the activity.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>Called by the system (the device) when the activity becomes visible.</summary>
        public void PerformStart() => OnStart();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public class Rect
    {
        public int Left { get; set; }
        public int Right { get; set; }

        public int Width() => Right - Left;
    }

    public enum TypefaceStyle
    {
        Normal = 0
    }

    public class Typeface
    {
        /// <summary>
        /// Ignores both arguments; Android returns a typeface of that family and style.
        /// </summary>
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface();
    }

    public class Paint : IDisposable
    {
        public enum Style
        {
            Fill = 0
        }

        public bool AntiAlias { get; set; }
        public float TextSize { get; set; } = 14;

        /// <summary>
        /// Ignores the style; Android's Paint applies it to later drawing.
        /// </summary>
        public void SetStyle(Style style)
        {
        }

        /// <summary>Measures with a plain font whose glyphs are all 0.6 of the text size wide.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0;
            bounds.Right = (int)Math.Round((end - start) * TextSize * 0.6);
        }

        public void Dispose()
        {
        }
    }

    public class Path : IDisposable
    {
        public enum Direction
        {
            Ccw = 1
        }

        public bool HasCircle { get; private set; }

        public void AddCircle(float x, float y, float radius, Direction dir) => HasCircle = true;

        public void Dispose()
        {
        }
    }

    /// <summary>Draws nothing; it records the clips it is given, for the device to read.</summary>
    public class Canvas
    {
        public List<Path> Clips { get; } = new List<Path>();

        public bool ClipPath(Path path)
        {
            Clips.Add(path);
            // Always true; Android returns whether the resulting clip is non-empty.
            return true;
        }

        public void DrawPath(Path path, Paint paint)
        {
        }
    }
}

namespace Android.Views
{
    public enum LayerType
    {
        Software = 1
    }

    public enum Keycode
    {
        Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
        C = 31, D = 32, H = 36, M = 41, S = 47, V = 50, Y = 53, Z = 54,
        Period = 56, Enter = 66, Del = 67, Minus = 69, Equals = 70, Semicolon = 74, Slash = 76,
        Numpad0 = 144, Numpad1 = 145, Numpad2 = 146, Numpad3 = 147, Numpad4 = 148,
        Numpad5 = 149, Numpad6 = 150, Numpad7 = 151, Numpad8 = 152, Numpad9 = 153,
        NumpadDivide = 154, NumpadMultiply = 155, NumpadSubtract = 156, NumpadAdd = 157,
        NumpadEquals = 161, NumpadLeftParen = 162, NumpadRightParen = 163
    }

    [Flags]
    public enum MetaKeyStates
    {
        ShiftOn = 0x1,
        ShiftLeftOn = 0x40,
        ShiftRightOn = 0x80,
        CtrlOn = 0x1000,
        CtrlLeftOn = 0x2000
    }

    public class KeyEvent
    {
        public KeyEvent(MetaKeyStates modifiers)
        {
            Modifiers = modifiers;
        }

        /// <summary>The modifier keys held with the key.</summary>
        public MetaKeyStates Modifiers { get; }
        public bool IsCtrlPressed => (Modifiers & MetaKeyStates.CtrlOn) != 0;
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }

        public bool RequestFocus()
        {
            // FocusableInTouchMode is not checked here, while Android refuses focus in touch mode
            // to a view without it.
            if (!Focusable || !(Context is Android.App.Activity activity))
                return false;
            activity.CurrentFocus = this;
            return true;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>
        /// Schedules nothing; Android queues a redraw, while here a view is drawn only when Draw is
        /// called.
        /// </summary>
        public void Invalidate()
        {
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public void AddView(View child) => _children.Add(child);

        public override void Draw(Canvas canvas)
        {
            foreach (var child in _children)
                DrawChild(canvas, child, 0);
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            child.Draw(canvas);
            return true;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public Color TextColor { get; private set; }
        public Paint Paint { get; } = new Paint();

        /// <summary>In scaled pixels; the paint measures in pixels.</summary>
        public float TextSize
        {
            // Returns scaled pixels, whereas Android's getter returns pixels, so with density 2 a
            // size set as 14 reads 14 here and 28 on Android.
            get => Paint.TextSize / Context.Resources.DisplayMetrics.ScaledDensity;
            set => Paint.TextSize = value * Context.Resources.DisplayMetrics.ScaledDensity;
        }

        public void SetTextColor(Color color) => TextColor = color;

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }
}
