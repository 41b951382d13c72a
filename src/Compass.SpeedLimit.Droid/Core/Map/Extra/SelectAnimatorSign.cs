/*
 * Makes one selected map marker bob upward and back, repeating until another marker is selected or
 * EndAnimation is called. A single ValueAnimator drives the motion. Each update moves the marker
 * between its saved resting position and a point 30 screen pixels above it, and the end callback
 * puts the marker back and clears the saved state. Only one marker animates at a time, because
 * selecting a new one ends the current animation first.
 */
using Android.Animation;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views.Animations;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Core.Map.Extra
{
    public class SelectAnimatorSign : AnimatorListenerAdapter, ValueAnimator.IAnimatorUpdateListener
    {
        private readonly IPmsLog _logger;
        private readonly ValueAnimator _valueAnimator;
        /// <summary>
        /// CycleInterpolator with 0.5 cycles follows half a sine wave. The fraction is 0 at the
        /// start, 1 at the midpoint and back to 0 at the end, so each 2000 ms run rises and
        /// returns.
        /// </summary>
        private readonly IInterpolator _interpolator = new CycleInterpolator(0.5f);

        private LatLng _from;
        private Marker _marker;
        private GoogleMap _map;

        public SelectAnimatorSign(IPmsLog logger)
        {
            _logger = logger;

            _valueAnimator = ValueAnimator.OfFloat(0f, 1f);
            _valueAnimator.SetInterpolator(_interpolator);
            _valueAnimator.SetDuration(2000L);
            _valueAnimator.RepeatMode = ValueAnimatorRepeatMode.Restart;
            // With int.MaxValue repeats the loop runs for as long as the screen is in use, so End
            // is the way to stop it.
            _valueAnimator.RepeatCount = int.MaxValue;
            _valueAnimator.AddUpdateListener(this);
            _valueAnimator.AddListener(this);
        }

        public void StartAnimation(GoogleMap map, Marker marker)
        {
            // Selecting the marker that is already animating does nothing, so its motion is not
            // restarted.
            if(marker.Id==_marker?.Id)
                return;

            // puts the marker animated until now back in its place
            _valueAnimator.End();
            _marker = marker;
            _map = map;
            // This copy of the resting position is taken after End has restored the previous
            // marker. It anchors every frame and is the position restored at the end.
            _from = new LatLng(marker.Position.Latitude, marker.Position.Longitude);
            _valueAnimator.Start();
        }

        public void EndAnimation()
        {
            _valueAnimator.End();
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            if (_from == null || _marker == null)
                return;
            // The lifted point is recomputed from the current projection on every frame, so after
            // a zoom the lift stays at 30 screen pixels rather than a fixed map distance.
            var destinationPoint = _map.Projection.ToScreenLocation(_from);
            //Spread the markers by moving them up.
            destinationPoint.Offset(0, -30);
            var endlatLng = _map.Projection.FromScreenLocation(destinationPoint);

            // A linear blend between the resting and lifted points. Example: a fraction of 0.5
            // puts the marker halfway up, and 1 at the cycle's midpoint places it the full 30
            // pixels up.
            var multiplier = animation.AnimatedFraction;
            var newLng = (1 - multiplier) * _from.Longitude + multiplier * endlatLng.Longitude;
            var newLat = (1 - multiplier) * _from.Latitude + multiplier * endlatLng.Latitude;

            _marker.Position = new LatLng(newLat, newLng);
        }

        public override void OnAnimationEnd(Animator animation)
        {
            base.OnAnimationEnd(animation);
            // End is also called when no marker is animating, such as on the first StartAnimation,
            // so a null marker means there is nothing to restore.
            if (_marker == null)
                return;
            _marker.Position = _from;
            _from = null;
            _marker = null;
        }
    }
}
