/*
 * Clips an Android-rendered CircleButton to a circle when its child views draw, unless the element
 * sets NoCircle or has not yet been given a height. DrawChild takes the element's size minus
 * padding, scales it to pixels, clips the canvas to the largest centred circle and then lets the
 * base renderer draw inside it. When an element first attaches on versions before Lollipop, the
 * view switches to a software layer. Changes to size, colour, padding, border or NoCircle
 * invalidate the view so the next draw recomputes the clip.
 */
using System;
using Android.OS;
using Timely.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CircleButton), typeof(Timely.Droid.Renderers.CircleButtonRenderer))]

namespace Timely.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class CircleButtonRenderer : ButtonRenderer
    {
        public CircleButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override bool DrawChild(Android.Graphics.Canvas canvas, Android.Views.View child, long drawingTime)
        {
            var button = Element as CircleButton;
            // A height below 1 means the element has no usable size yet, so drawing falls back to
            // the base renderer. An element that is not a CircleButton still goes on to be
            // clipped.
            if (button != null && (button.NoCircle || Element.Height < 1))
            {
                return base.DrawChild(canvas, child, drawingTime);
            }
            try
            {
                var density = Context.Resources.DisplayMetrics.Density;
                var padding = Element.Padding;

                // Forms sizes are device-independent units, so they are multiplied by density to
                // get pixels. For example, width 60 with padding 5 on each side at density 2 gives
                // w = (60 - 10) * 2 = 100.
                var w = (Element.Width - (padding.Left + padding.Right)) * density;
                var h = (Element.Height - (padding.Top + padding.Bottom)) * density;

                // The radius is half the shorter side, so the circle fits both ways. With w = 100
                // and h = 80, r = 40 and the centre is (50, 40).
                var r = Math.Min(w, h) / 2;
                var path = new Android.Graphics.Path();
                path.AddCircle((float)(w / 2), (float)(h / 2), (float)r, Android.Graphics.Path.Direction.Ccw);

                // Clipping happens before the fill and the child draw, so both are limited to the
                // circle.
                canvas.ClipPath(path);

                var paint = new Android.Graphics.Paint { AntiAlias = true };
                paint.SetStyle(Android.Graphics.Paint.Style.Fill);

                canvas.DrawPath(path, paint);

                var @return = base.DrawChild(canvas, child, drawingTime);

                // Both objects wrap native Java objects, so they are disposed once the child has
                // drawn.
                paint.Dispose();
                path.Dispose();

                paint = null;
                path = null;

                return @return;
            }
            catch (Exception)
            {

            }

            // Reached only if the try block threw; the child is then drawn through the base
            // renderer.
            return base.DrawChild(canvas, child, drawingTime);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // OldElement is null only on the first attach, so the layer type is set once.
            if (e.OldElement == null && Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                SetLayerType(Android.Views.LayerType.Software, null);
            }
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Xamarin.Forms.VisualElement.WidthProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.VisualElement.HeightProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.VisualElement.BackgroundColorProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Button.PaddingProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Button.BorderColorProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Button.BorderWidthProperty.PropertyName ||
                e.PropertyName == CircleButton.NoCircleProperty.PropertyName)
            {
                // Invalidate forces a redraw, so DrawChild runs again with the new values.
                Invalidate();
            }
        }
    }
}
