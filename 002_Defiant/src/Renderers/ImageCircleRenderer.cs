/*
 * Draws a Forms ImageCircle on Android as a circle: the image is clipped to a circle inset by the
 * stroke width, then a ring in the element's border color is stroked on top. The border color is
 * cached from the element when it is attached and refreshed on the listed property changes, which
 * also trigger a redraw.
 */
using System;
using System.ComponentModel;
using Android.Views;
using Defiant.Droid.Renderers;
using Defiant.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using View = Android.Views.View;
using PaintStyle = Android.Graphics.Paint.Style;
using LayerType = Android.Views.LayerType;

[assembly: ExportRenderer(typeof(ImageCircle), typeof(ImageCircleRenderer))]

namespace Defiant.Droid.Renderers
{
    public class ImageCircleRenderer : ImageRenderer
    {
        const int StrokeWidth = 6;
        private Xamarin.Forms.Color borderColor;

        public ImageCircleRenderer()
        {
        }
        protected override bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            try
            {
                // Width 100 and Height 80 give radius 80 / 2 - 6 = 34, centred at (50, 40);
                // integer division drops odd halves.
                var radius = System.Math.Min(Width, Height) / 2;
                radius -= StrokeWidth; // the actual outside radius of the bitmap
                var path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                // Save and Restore scope the clip to the child draw, so the border stroked
                // afterwards is not clipped away.
                canvas.Save();
                canvas.ClipPath(path);

                var result = base.DrawChild(canvas, child, drawingTime);

                canvas.Restore();

                path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);
                var paint = new Paint();
                paint.AntiAlias = true;
                paint.StrokeWidth = StrokeWidth;
                paint.SetStyle(PaintStyle.Stroke);
                paint.Color = borderColor.ToAndroid();

                canvas.DrawPath(path, paint);
                paint.Dispose();
                path.Dispose();

                return result;
            } catch (Exception)
            {
                // On any drawing failure the child is drawn unclipped and without a border.
                return base.DrawChild(canvas, child, drawingTime);
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            // Software rendering is set once, when the renderer is first attached, so the path
            // clip in DrawChild takes effect.
            if (e.OldElement == null)
                SetLayerType(LayerType.Software, null);

            var imageCircle = e.NewElement as ImageCircle;
            if (imageCircle == null) return;

            this.borderColor = imageCircle.BorderColor;
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == VisualElement.HeightProperty.PropertyName ||
                e.PropertyName == VisualElement.WidthProperty.PropertyName ||
                e.PropertyName == LightCell.BorderColorProperty.PropertyName ||
                e.PropertyName == LightCell.ImageSourceProperty.PropertyName ||
                e.PropertyName == ImageCircle.SourceProperty.PropertyName)
            {
                var imageCircle = sender as ImageCircle;
                if (imageCircle != null)
                {
                    this.borderColor = imageCircle.BorderColor;
                }
                // Invalidate makes DrawChild run again with the new size, source or border color.
                Invalidate();
            }

        }

    }
}
