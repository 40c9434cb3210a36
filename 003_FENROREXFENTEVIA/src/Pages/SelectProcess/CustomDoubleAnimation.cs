/*
 * Animates a double by moving a stored value toward To by the Step fraction on each frame,
 * ignoring the clock's progress.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using FENROREX.Toolkit.MathTools;

namespace FENROREX.FENTEVIA.Pages.SelectProcess
{
    public class CustomDoubleAnimation : DoubleAnimationBase
    {
        public CustomDoubleAnimation()
        {
        }

        double _from;
        public double From
        {
            get { return _from; }
            set
            {
                _from = value;
                // Setting From also resets the running value, so the next frame starts from From.
                _last = value;
            }
        }

        public double To { get; set; }

        protected override Freezable CreateInstanceCore()
        {
            // The copy's running value comes from From, not the original's progress.
            return new CustomDoubleAnimation()
            {
                To = To,
                From = From,
                Step = Step
            };
        }

        double _last;
        double _step;
        protected override double GetCurrentValueCore(double defaultOriginValue,
                double defaultDestinationValue, AnimationClock animationClock)
        {
            // Snaps to To once within 1e-7, so the value stops drifting.
            if (Math.Abs(To - _last) < 1e-7) return To;
            _last = MathHelper.Lerp(_last, To, Step);
            return _last;
        }

        public double Step
        {
            // Zero or negative steps become 0.0001, so the value always keeps moving.
            get { return Math.Max(_step, 0.0001); }
            set { _step = value; }
        }
    }
}
