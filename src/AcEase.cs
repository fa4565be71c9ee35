/*
 * Easing curves that map an action's linear progress p, from 0 to 1, to an eased value; each
 * nested class overrides ProcessPercent. The RateEase classes take a rate that acts as the
 * exponent, the period or the overshoot. The outer MonoBehaviour only hosts these classes and the
 * pi constants they share.
 */
using UnityEngine;

public class AcEase : MonoBehaviour
{
    public AcEase()
    {
    }

    public class BaseEase
    {
        public BaseEase()
        {
        }

        public virtual float ProcessPercent(float p)
        {
            return p;
        }
    }

    public class RateEase : BaseEase
    {
        public RateEase(float rate)
        {
            m_fRate = rate;
        }

        protected float m_fRate = 2.0f;
    }

    public class EaseIn : RateEase
    {
        public EaseIn(float rate = 2f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            // Rate 2 and p 0.5 give 0.25: a slow start.
            return Mathf.Pow(p, m_fRate);
        }
    }

    public class EaseOut : RateEase
    {
        public EaseOut(float rate = 2f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            // Rate 2 and p 0.5 give about 0.707: a fast start and a slow end.
            return Mathf.Pow(p, 1 / m_fRate);
        }
    }

    public class EaseInOut : RateEase
    {
        public EaseInOut(float rate = 2f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            // Stretches p to the range 0..2 so each half runs the in or out curve on half the
            // range. With rate 2, p 0.25 gives 0.125 and p 0.75 gives 1 - 0.5·0.25 = 0.875.
            p *= 2f;
            if (p < 1)
            {
                return 0.5f * Mathf.Pow(p, m_fRate);
            }            
            return 1f - 0.5f * Mathf.Pow(2 - p, m_fRate);
        }
    }

    public class EaseInExpo : BaseEase
    {
        public EaseInExpo()
        {
        }

        public override float ProcessPercent(float p)
        {
            // p 0 is returned as 0 because the formula gives about -0.00002 there; p 1 gives 1 -
            // 0.001 = 0.999.
            return p == 0 ? 0 : (Mathf.Pow(2, 10 * (p / 1 - 1)) - 0.001f);
        }
    }

    public class EaseOutExpo : BaseEase
    {
        public EaseOutExpo()
        {
        }

        public override float ProcessPercent(float p)
        {
            // p 1 is returned as exactly 1, since 1 - 2^-10 is about 0.999; p 0 gives 0.
            return p == 1f ? 1f : (-Mathf.Pow(2, -10 * p / 1) + 1);
        }
    }

    public class EaseInOutExpo : BaseEase
    {
        public EaseInOutExpo()
        {
        }

        public override float ProcessPercent(float p)
        {
            // Doubles p. p 0.5 becomes 1 and takes the second branch: 0.5·(-1 + 2) = 0.5.
            p /= 0.5f;
            if (p < 1)
                p = 0.5f * Mathf.Pow(2, 10 * (p - 1));
            else
                p = 0.5f * (-Mathf.Pow(2, -10 * (p - 1)) + 2);

            return p;
        }
    }

    /// <summary>
    /// Float pi, pi/2 and 2·pi, used by the sine and elastic curves.
    /// </summary>
    const float M_PI = 3.1415927f;
    const float M_PI_2 = 1.5707964f;
    const float M_PI_X_2 = 6.2831855f;

    public class EaseInSine : BaseEase
    {
        public EaseInSine()
        {
        }

        public override float ProcessPercent(float p)
        {
            // p 0.5 gives 1 - cos(pi/4), about 0.293.
            return -1f * Mathf.Cos(p * M_PI_2) + 1;
        }
    }

    public class EaseOutSine : BaseEase
    {
        public EaseOutSine()
        {
        }

        public override float ProcessPercent(float p)
        {
            return Mathf.Sin(p * M_PI_2);
        }
    }

    public class EaseInOutSine : BaseEase
    {
        public EaseInOutSine()
        {
        }

        public override float ProcessPercent(float p)
        {
            // Half a cosine wave: p 0 gives 0, p 0.5 gives 0.5 and p 1 gives 1.
            return -0.5f * (Mathf.Cos(M_PI * p) - 1);
        }
    }

    public class EaseInElastic : RateEase
    {
        public EaseInElastic(float rate = 0.3f)
            : base(rate)
        {

        }

        public override float ProcessPercent(float p)
        {
            // Here the rate is the oscillation period, and the two ends are returned exactly.
            if (p == 0 || p == 1) return p;

            // A quarter-period phase shift. At p 1 the shifted p is 0, sin(-pi/2) is -1, and the
            // result is 1.
            float s = m_fRate / 4;
            p = p - 1;
            return -Mathf.Pow(2, 10 * p) * Mathf.Sin((p - s) * M_PI_X_2 / m_fRate);
        }
    }

    public class EaseOutElastic : RateEase
    {
        public EaseOutElastic(float rate = 0.3f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            if (p == 0 || p == 1) return p;

            float s = m_fRate / 4;
            // At p 0 the same shift gives sin(-pi/2) = -1 and 1·-1 + 1 = 0, so the formula meets
            // the start. It then rings around 1 with shrinking amplitude.
            return Mathf.Pow(2, -10 * p) * Mathf.Sin((p - s) * M_PI_X_2 / m_fRate) + 1;
        }
    }

    public class EaseInOutElastic : RateEase
    {
        public EaseInOutElastic(float rate = 0.3f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            if (p == 0 || p == 1) return p;

            // Maps p to the range -1..1. Negative values take the in half scaled by 0.5; the rest
            // take the out half scaled by 0.5 and raised by 1.
            p = p * 2;

            float s = m_fRate / 4;

            p -= 1;

            if (p < 0)
                return -0.5f * Mathf.Pow(2, 10 * p) * Mathf.Sin((p - s) * M_PI_X_2 / m_fRate);
            else
                return Mathf.Pow(2, -10 * p) * Mathf.Sin((p - s) * M_PI_X_2 / m_fRate) * 0.5f + 1;
        }
    }

    public class EaseInBack : RateEase
    {
        public EaseInBack(float rate = 1.70158f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            // Dips below 0 before rising: with the default rate, p 0.5 gives about -0.088.
            return p * p * ((m_fRate + 1) * p - m_fRate);
        }
    }

    public class EaseOutBack : RateEase
    {
        public EaseOutBack(float rate = 1.70158f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            // Shifted so that p 1 maps to 0 and the result is exactly 1; the curve overshoots
            // above 1 on the way.
            p = p - 1;
            return p * p * ((m_fRate + 1) * p + m_fRate) + 1;
        }
    }

    public class EaseInOutBack : RateEase
    {
        public EaseInOutBack(float rate = 2.5949094f)
            : base(rate)
        {
        }

        public override float ProcessPercent(float p)
        {
            // Halves the range as EaseInOut does, with the back curve in each half and a larger
            // default rate.
            p *= 2f;
            if (p < 1)
            {
                return p * p * ((m_fRate + 1) * p - m_fRate) / 2f;
            }
            p -= 2f;
            return p * p * ((m_fRate + 1) * p + m_fRate) / 2.0f + 1;           
        }
    }
}
