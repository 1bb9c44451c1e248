/*
 * Easing curves that map a progress value to a result between a start and an end, for both floats
 * and Vector3. They are reached through the shared Function.Ease indexer by EaseType.
 */
using System.Collections.Generic;
using UnityEngine;

public class Function
{
    public static EaseFunc Ease = new EaseFunc();

    public class EaseFunc
    {
        private Dictionary<EaseType, EaseBase> _ease_function;

        public EaseBase this[EaseType type]
        {
            get
            {
                // The table is built on the first lookup; only linear, inquad, outquad and
                // inoutquad are registered, so any other EaseType throws KeyNotFoundException.
                if (_ease_function == null)
                {
                    _ease_function = new Dictionary<EaseType, EaseBase>();
                    _ease_function[EaseType.linear] = new EaseLinear();
                    _ease_function[EaseType.inquad] = new EaseInQuad();
                    _ease_function[EaseType.outquad] = new EaseOutQuad();
                    _ease_function[EaseType.inoutquad] = new EaseInOutQuad();
                }
                return _ease_function[type];
            }
        }

        public class EaseBase
        {
            /// <summary>
            /// The default curve returns 0 or Vector3.zero whatever the input; subclasses supply
            /// the formula.
            /// </summary>
            public virtual float Calculate(float start, float end, float percentage)
            {
                return 0;
            }

            public virtual Vector3 Calculate(Vector3 start, Vector3 end, float percentage)
            {
                return Vector3.zero;
            }
        }

        public class EaseLinear : EaseBase
        {
            public override float Calculate(float start, float end, float percentage)
            {
                // Plain interpolation: start 10, end 20 and percentage 0.5 give 15; percentage is
                // not clamped, so values outside 0..1 extrapolate.
                return start + (end - start) * percentage;
            }

            public override Vector3 Calculate(Vector3 start, Vector3 end, float percentage)
            {
                return start + (end - start) * percentage;
            }
        }

        public class EaseInQuad : EaseBase
        {
            public override float Calculate(float start, float end, float percentage)
            {
                // end becomes the distance, which is then scaled by percentage squared: 10 to 20
                // at 0.5 gives 10*0.25+10 = 12.5.
                end -= start;
                return end * percentage * percentage + start;
            }

            public override Vector3 Calculate(Vector3 start, Vector3 end, float percentage)
            {
                end -= start;
                return end * percentage * percentage + start;
            }
        }

        public class EaseOutQuad : EaseBase
        {
            public override float Calculate(float start, float end, float percentage)
            {
                end -= start;
                // Decelerating curve, since -p*(p-2) = 2p-p² rises fast and then flattens: 10 to
                // 20 at 0.5 gives 10*0.75+10 = 17.5.
                return -end * percentage * (percentage - 2) + start;
            }

            public override Vector3 Calculate(Vector3 start, Vector3 end, float percentage)
            {
                end -= start;
                return -end * percentage * (percentage - 2) + start;
            }
        }

        public class EaseInOutQuad : EaseBase
        {
            public override float Calculate(float start, float end, float percentage)
            {
                // Scales progress to 0..2, so the first half uses the accelerating branch and the
                // second half the decelerating one: 10 to 20 at 0.25 gives p=0.5 and
                // 10*0.5*0.25+10 = 11.25.
                percentage /= 0.5f;
                end -= start;
                if (percentage < 1)
                {
                    return end * 0.5f * percentage * percentage + start;
                }
                percentage--;
                // Second half: at input 0.5, p becomes 1 and then 0 here, giving -10*0.5*(0-1)+10
                // = 15, which matches where the first branch ends.
                return -end * 0.5f * (percentage * (percentage - 2) - 1) + start;
            }

            public override Vector3 Calculate(Vector3 start, Vector3 end, float percentage)
            {
                percentage /= 0.5f;
                end -= start;
                if (percentage < 1)
                {
                    return end * 0.5f * percentage * percentage + start;
                }
                percentage--;
                return -end * 0.5f * (percentage * (percentage - 2) - 1) + start;
            }
        }
    }
}
