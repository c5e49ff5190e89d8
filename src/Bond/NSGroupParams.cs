/*
 * Stores four curve parameters in four shared slots and evaluates a Nelson–Siegel zero-coupon
 * yield and discount factor from them. NSGroupParams exposes each slot under two names: tau/skew,
 * beta0/sigma, beta1/volvol and beta2/beta. NSParms wraps one NSGroupParams and computes from its
 * tau and beta fields.
 */
using System;

namespace Lanralin.FinMath.Bond
{
    public class NSGroupParams
    {
        private double m_P0;
        private double m_P1;
        private double m_P2;
        private double m_P3;

        public NSGroupParams()
        { 
        }

        /// <summary>
        /// The first argument is tau, so the order differs from the beta0..beta2 layout of the
        /// slots.
        /// </summary>
        public NSGroupParams(double p3, double p0, double p1, double p2)
        {
            tau = p3;
            beta0 = p0;
            beta1 = p1;
            beta2 = p2;
        }


        public double tau 
        { 
            get{return m_P3;}
            set{m_P3 = value;}
        }

        public double beta0
        { 
            get { return m_P0; }
            set { m_P0 = value; }
        }

        public double beta1
        { 
            get { return m_P1; }
            set { m_P1 = value; }
        }

        public double beta2
        { 
            get { return m_P2; }
            set{m_P2=value;}
        }

        /// <summary>
        /// Second names for the same four slots, so setting skew also changes tau, and the other
        /// pairs behave the same way.
        /// </summary>
        public double skew { get { return m_P3; } set { m_P3 = value; } }
        public double sigma { get { return m_P0; } set { m_P0 = value; } }
        public double volvol { get { return m_P1; } set { m_P1 = value; } }
        public double beta { get { return m_P2; } set { m_P2 = value; } }
    }

    public class NSParms
    {
        private NSGroupParams m_NsGroupParams = new NSGroupParams();

        public NSParms(double v_tau, double v_beta0, double v_beta1, double v_beta2)
        {
            tau = v_tau;
            beta0 = v_beta0;
            beta1 = v_beta1;
            beta2 = v_beta2;
        }

        public double tau
        {
            get { return m_NsGroupParams.tau; }
            set { m_NsGroupParams.tau = value; }
        }

        public double beta0
        {
            get { return m_NsGroupParams.beta0; }
            set { m_NsGroupParams.beta0=value; }
        }

        public double beta1
        {
            get { return m_NsGroupParams.beta1; }
            set { m_NsGroupParams.beta1 = value; }
        }

        public double beta2
        {
            get { return m_NsGroupParams.beta2; }
            set { m_NsGroupParams.beta2 = value; }
        }

        /// <summary>
        /// Uses the Nelson–Siegel form with x = t/tau: beta0 + beta1(1−e^−x)/x + beta2((1−e^−x)/x −
        /// e^−x). A non-positive tau leaves x = t, and a non-positive time returns 1.0.
        /// </summary>
        public double zcYield(double time)
        {
            if (time <= 0) { return 1.0; }

            double ratio = time;

            if (tau > 0) { ratio /= tau; }

            double exp = Math.Exp(-ratio);
            double ret = beta0 + beta1 * (1.0 - exp) / ratio + beta2 * ((1.0 - exp) / ratio - exp);
            return ret;
        }

		/// <summary>
		/// Treats the yield as a continuously compounded percentage. With beta0 = 4 and the other
		/// betas 0, the yield is 4 and t = 2 gives exp(−0.08), about 0.9231.
		/// </summary>
		public double zcDiscount(double time)
		{
			double yield = zcYield(time);
			return Math.Exp(-yield/100*time);
		}

    }
}
