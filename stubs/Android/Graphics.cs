// Stand-in for Android's Android.Graphics(.Drawables), Android.Media and Android.Animation namespaces, as the app calls them.
// Nothing is drawn or decoded: a bitmap is a plain object that remembers its size and the file it came from.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Animation;

namespace Android.Graphics
{
    public struct Color { }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }

        public void Offset(int dx, int dy) { X += dx; Y += dy; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height, string source)
        {
            Width = width;
            Height = height;
            Source = source;
        }

        public int Width { get; }

        public int Height { get; }

        // What it was decoded from, if anything: the image file, or "N bytes".
        internal string Source { get; }

        // The drawables drawn on it (resource ids), in order.
        internal List<int> Drawn { get; } = new List<int>();

        public static Bitmap CreateBitmap(int width, int height, Config config) =>
            width > 0 && height > 0 ? new Bitmap(width, height, null) : throw new Java.Lang.IllegalArgumentException("width and height must be > 0");

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; internal set; }
            public int OutHeight { get; internal set; }
        }

        /// <summary>
        /// Android fills OutWidth and OutHeight when InJustDecodeBounds is set and returns an
        /// image-sized bitmap otherwise; here both sizes stay 0, InSampleSize is ignored and the
        /// bitmap is 0x0.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts) =>
            File.Exists(pathName) && opts?.InJustDecodeBounds != true ? new Bitmap(0, 0, pathName) : null;

        /// <summary>
        /// Offset is ignored and nothing is decoded: any non-empty array gives a 0x0 bitmap, where
        /// Android returns null for data it cannot decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => data == null || length <= 0 ? null : new Bitmap(0, 0, $"{length} bytes");
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
            Bitmap = bitmap;
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }

        public int Height { get; }

        internal Bitmap Bitmap { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        /// <summary>
        /// The bounds are dropped here, while Android's Drawable stores them.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) { }

        public virtual void Draw(Canvas canvas) { }
    }

    public class BitmapDrawable : Drawable
    {
        internal BitmapDrawable(int resourceId) { ResourceId = resourceId; }

        internal int ResourceId { get; }

        // A drawable resource has its image's size (the app's PNG).
        public override int IntrinsicWidth => Android.Host.Device.DrawableSize(ResourceId).X;

        public override int IntrinsicHeight => Android.Host.Device.DrawableSize(ResourceId).Y;

        public override void Draw(Canvas canvas) => canvas.Bitmap.Drawn.Add(ResourceId);
    }

    public class LayerDrawable : Drawable
    {
        private readonly Drawable[] _layers;

        public LayerDrawable(Drawable[] layers) { _layers = layers; }

        public override int IntrinsicWidth => Max(layer => layer.IntrinsicWidth);

        public override int IntrinsicHeight => Max(layer => layer.IntrinsicHeight);

        public override void Draw(Canvas canvas)
        {
            foreach (var layer in _layers) layer.Draw(canvas);
        }

        private int Max(Func<Drawable, int> size)
        {
            var max = -1;
            foreach (var layer in _layers) max = Math.Max(max, size(layer));
            return max;
        }
    }
}

namespace Android.Media
{
    public static class ThumbnailUtils
    {
        public static Graphics.Bitmap ExtractThumbnail(Graphics.Bitmap source, int width, int height) =>
            source == null ? null : new Graphics.Bitmap(width, height, source.Source);
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator { }

    public abstract class Animator : Java.Lang.Object
    {
        private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();

        public interface IAnimatorListener
        {
            void OnAnimationEnd(Animator animation);
        }

        public void AddListener(IAnimatorListener listener) => _listeners.Add(listener);

        public virtual void Start() { }

        // As Android's: the animation jumps to its end value and the listeners hear that it ended.
        public virtual void End()
        {
            foreach (var listener in _listeners.ToArray()) listener.OnAnimationEnd(this);
        }
    }

    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationEnd(Animator animation) { }
    }

    public enum ValueAnimatorRepeatMode { Restart = 1 }

    public class ValueAnimator : Animator
    {
        private readonly List<IAnimatorUpdateListener> _updateListeners = new List<IAnimatorUpdateListener>();

        public interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        /// <summary>
        /// The values are ignored, as are the duration and interpolator below.
        /// </summary>
        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator();

        public ValueAnimatorRepeatMode RepeatMode { get; set; }

        public int RepeatCount { get; set; }

        public float AnimatedFraction { get; private set; }

        public ValueAnimator SetDuration(long duration) => this;

        public void SetInterpolator(ITimeInterpolator value) { }

        public void AddUpdateListener(IAnimatorUpdateListener listener) => _updateListeners.Add(listener);

        /// <summary>
        /// Android's Start plays the animation over time, calling update listeners each frame and
        /// ending by itself; here nothing happens until End is called.
        /// </summary>
        public override void Start()
        {
            AnimatedFraction = 0;
        }

        public override void End()
        {
            AnimatedFraction = 1;
            foreach (var listener in _updateListeners.ToArray()) listener.OnAnimationUpdate(this);
            base.End();
        }
    }
}
