/*
 * These tests compare the Nelson-Siegel curve and the Black-Scholes calculator with closed-form
 * values. AtTheMoney passes the annual effective rate e^0.05 - 1, so the continuous rate is 5%.
 * The day count of 365 with the final 1.0 gives a term of one year, and 182.5 gives half a year.
 */
using System;
using Lanralin.FinMath.Bond;
using Lanralin.FinMath.BScalc;
using Xunit;

namespace Lanralin.FinMath.Tests
{
    public class PricingTests
    {
        [Fact]
        public void NelsonSiegelYieldAndDiscount()
        {
            var ns = new NSParms(2.0, 5.0, -1.0, 0.5);
            double e = Math.Exp(-2.0);
            // With tau 2 at 4 years, x = 2 and the loading (1 - e^-2)/2 is about 0.432. The yield
            // is 5 - 0.432 + 0.5(0.432 - 0.135), about 4.717 in percent.
            double yield = 5.0 - 1.0 * (1 - e) / 2 + 0.5 * ((1 - e) / 2 - e);

            Assert.Equal(yield, ns.zcYield(4.0), 12);
            // The discount factor divides the percent yield by 100 and compounds continuously:
            // exp(-y/100 × t).
            Assert.Equal(Math.Exp(-yield / 100 * 4.0), ns.zcDiscount(4.0), 12);
        }

        private static BSComputations AtTheMoney()
        {
            var bs = new BSComputations();
            bs.Init(100.0, 100.0, Math.Exp(0.05) - 1.0, 365, 1.0);   // r = 5% continuous, one year
            return bs;
        }

        [Fact]
        public void BlackScholesPricesAndImpliedValues()
        {
            BSComputations bs = AtTheMoney();
            double delta, omega, gamma, vega, theta, rho;
            double call = bs.CalcBSPrice(true, 0.2, out delta, out omega, out gamma, out vega, out theta, out rho);
            // The overload without out parameters prices the same contract.
            double put = bs.CalcBSPrice(false, 0.2);

            // d1 = (0.05 + 0.02) / 0.2 = 0.35, d2 = 0.15
            Assert.Equal(10.4506, call, 4);
            // The put follows from parity: 10.4506 - 100 + 100e^-0.05 (95.1229) gives 5.5735.
            Assert.Equal(5.5735, put, 4);
            Assert.Equal(0.6368, delta, 4);
            Assert.Equal(0.2, bs.CalcImpliedVolatility(true, call), 3);
            Assert.Equal(0.2, bs.CalcImpliedVolatility(false, put), 3);
            // Implied volatility and implied stock price invert the call back to sigma 0.2 and S
            // 100, to three decimals.
            Assert.Equal(100.0, bs.CalcImpliedStockPrice(true, call, 0.2), 3);

            // Half a year: d2 = 0.035 / (0.2 * sqrt(0.5)) - 0.2 * sqrt(0.5) = 0.106066, rho = X t e^(-rt) N(d2) / 100
            bs.Init(100.0, 100.0, Math.Exp(0.05) - 1.0, 182.5, 1.0);
            bs.CalcBSPrice(true, 0.2, out delta, out omega, out gamma, out vega, out theta, out rho);
            Assert.Equal(0.5 * Math.Exp(-0.025) * 0.542235, rho, 5);
        }

        [Fact]
        public void CallPutParityAndFuturePrice()
        {
            BSComputations bs = AtTheMoney();
            // The gap S - Xe^(-rt) is about 4.8771 and links the call and put prices.
            double forwardGap = 100.0 - 100.0 * Math.Exp(-0.05);
            double impliedRate, impliedPrice;

            // With true, the gap is added to the given price; with false, it is subtracted.
            Assert.Equal(5.0 + forwardGap, bs.CalcCallPutParity(5.0, true), 10);
            Assert.Equal(10.0 - forwardGap, bs.CalcCallPutParity(10.0, false), 10);
            // For one year at 5%, the expected price is 100 × 1.05 = 105. The 110 quote against
            // 100 implies a rate of 10% and a price of 100 × 110/105, about 104.76.
            Assert.Equal(105.0, bs.CalcFuturePrice(110.0, 100.0, 0.05, 0.0, 365, 1.0, out impliedRate, out impliedPrice), 10);
            Assert.Equal(0.10, impliedRate, 10);
            Assert.Equal(100.0 * 110.0 / 105.0, impliedPrice, 10);
        }

        [Fact]
        public void BlackScholesErrors()
        {
            var bs = new BSComputations();
            bs.Init(100.0, 0.0, 0.05, 365, 1.0);
            // A zero strike makes CalcBSPrice return NaN rather than a price.
            Assert.True(double.IsNaN(bs.CalcBSPrice(true, 0.2)));

            // A call price below its intrinsic value S - Xe^(-rt) has no implied volatility.
            Assert.Equal(0.0, AtTheMoney().CalcImpliedVolatility(true, 1.0));
        }
    }
}
