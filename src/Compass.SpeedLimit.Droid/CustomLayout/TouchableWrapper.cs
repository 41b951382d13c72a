using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Compass.SpeedLimit.Droid.CustomLayout
{
    /// <summary>
    /// The layer over the map that tells whether a finger is on it; DragListener fires when the finger is lifted
    /// </summary>
    public class TouchableWrapper : FrameLayout
    {
        public TouchableWrapper(Context context) : base(context)
        {
        }

        public bool IsTouched { get; private set; }

        public event Action DragListener;

        /// <summary>
        /// This sees every touch before the map does. Returning the base result keeps the map's own
        /// gestures working.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    IsTouched = true;
                    break;
                // A cancel counts as a lift, so IsTouched does not stay true. DragListener fires
                // on every lift, taps included.
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    IsTouched = false;
                    DragListener?.Invoke();
                    break;
            }

            return base.DispatchTouchEvent(e);
        }
    }
}
