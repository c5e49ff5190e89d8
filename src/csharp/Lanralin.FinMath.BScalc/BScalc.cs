using System;

namespace Lanralin.FinMath.BScalc
{
	public class BSComputations
	{
		private double t;     // time period
		private double r;     // interest rate (log)
		private double baser; // base currency interest rate (log)
		private double Stock; // stock price
		private double Mult;  // option multiplier
		private double X;     // exercise price

		private static double sqrt1over2pi = Math.Sqrt(1/ (2*Math.PI));

		// computed data
		private double qt;       //  Math.Sqrt(t)
		private double rt;	     // r*t
		private double logsxrt;  // Math.Log(Sr/X)+rt
		private double exprtx;   // Math.Exp(-rt)*X;
		private double Sr;		 // stock price corrected by base c. interest
	
		public void Init(double stkprice,double strike,double irate,double days, double baseIrate,double mult)
		{
			Mult = mult;
			// Time is in years of 365 days; for example, 73 days gives t = 0.2.
			t = days / 365.0;
			
			// Convert log rates
			r = Math.Log(1.0 + irate);
			baser = Math.Log(1.0 + baseIrate);
						
			Stock = stkprice;
			X = strike;
			
			// check time and strike. X=0 means error
			if (X <= 0 || stkprice <= 0 || t <= 0.001)
				{X = 0;return;}
			
			// pre process computations;
			qt = Math.Sqrt(t);
			rt = r * t;
			// The spot is discounted by the base-currency rate, so every formula below works on
			// Sr, not Stock.
			Sr = Stock * Math.Exp(- baser * t);
			logsxrt = Math.Log(Sr/X)+rt;
			exprtx = Math.Exp(-rt)*X;
		}
		
		public void Init(double stkprice,double strike,double interest,double days,double mult)
		{
			Init(stkprice, strike, interest, days,0.0,mult);
		}
		
		public double CalcBSPrice(bool iscall, double sigma, out double delta, out double omega, out double gamma, out double vega,out double theta, out double rho)
		{
			delta = omega = gamma = vega = theta = rho =double.NaN;

			if (X <= 0) return double.NaN;			
			// The floor on sigma keeps sqt above zero, so d1 never divides by zero.
			if (sigma < 0.0001) sigma = 0.0001;
			
			// compute precalculated data
			double sqt = sigma * qt;
			double d1 = logsxrt / sqt + 0.5 * sqt;
			double d2 = d1 - sqt;
		
			double optprice;
			double nd2, nd1;
			if (iscall)
			{
				nd1 = nd(d1);
				nd2 = nd(d2);
			}
			else
			{	// trick: N(x) = 1 - N(-x) where x>0
				// Negating the N(-x) values lets the shared formula below give the put price,
				// exprtx*N(-d2) - Sr*N(-d1). It also makes put delta N(d1) - 1, which is negative.
				nd1 = - nd(-d1);
				nd2 = - nd(-d2);
			}

			optprice = Sr * nd1 - exprtx * nd2;
			// Small negatives are treated as rounding in the CDF approximation and clamped to
			// zero. Anything lower is reported as NaN.
			if (optprice <= -0.0001) return double.NaN;
			else if (optprice <= 0)
			{
				delta = omega = gamma = vega = theta = rho = 0.0;
				return 0.0;
			}
			delta = nd1;  // there is a multiplier according Hull's references. omit for an option unit
			// Omega is computed before the multiplier is applied, because it is a ratio that the
			// multiplier would cancel anyway.
			omega = nd1 * Sr / optprice;
			
			double ntag = Ntag(d1);
			gamma = ntag / (Sr * sqt);
			// Dividing by 100 gives vega and rho per one percentage point.
			vega = ntag * Sr * qt / 100.0;
			theta = -ntag * Sr * sigma / (2 * qt) - r * exprtx * nd2;
			rho = exprtx * t * nd2 / 100.0;
			
			// apply multiplier to all
			delta *= Mult;
			gamma *= Mult;
			vega *= Mult;
			theta *= Mult;
			rho *= Mult;
			
			return optprice * Mult;
		}
		
		public double CalcBSPrice(bool iscall, double sigma)
		{
			return CalcBSPrice(iscall,sigma,out _,out _,out _,out _,out _,out _);
		}
		
		private double CalcPutImpliedVolatility(double putprice)
		{
			if (X <= 0 || double.IsNaN(putprice)) return 0.0;
				
			// A premium at or below the discounted intrinsic value has no volatility solution. A
			// return of 0 means failure in both solvers.
			if (exprtx - Sr >= putprice)
				return 0.0;	// ERROR: premium less than instrincsic
			
			// Newthon's - Raphson iterations
			double sigma = 0.35; // reasonable guess IV = 35%
			for(int i = 0 ;i<15;i++)
			{
				if ( sigma <= 0.0001 || sigma > 100.0)
					return 0.0; // out of bounds!

				double sqt = sigma * qt;
				double d1 = logsxrt / sqt + 0.5 * sqt;
				double d2 = d1 - sqt;
			
				double sprice = exprtx*nd(-d2) - Sr*nd(-d1);
				
				double errr = putprice - sprice;
				if (Math.Abs(errr) < (0.0005) )
					return sigma; // done NR
				
				// This is the raw vega per unit of sigma, without the multiplier or the /100
				// scaling, as a Newton step needs.
				double vega = Ntag(d1) * Sr * qt; // n'(d1) * Sr * sqrt(t)
				if (Math.Abs(vega) < 0.0000000001) return 0.0;
				
				sigma += errr/vega; // Newton - Raphson step
			}
			return 0.0; // Error - NR not converge
		}
		
		
		private double CalcCallImpliedVolatility(double callprice)
		{
			if (X <= 0 || double.IsNaN(callprice)) return 0.0;
				
			if (Sr - exprtx >= callprice)
				return 0.0;	// ERROR: premium less than instrincsic
			
			// Newthon's - Raphson iterations
			double sigma = 0.35; // reasonable guess IV = 35%
			for(int i = 0 ;i<15;i++)
			{
				if ( sigma <= 0.0001 || sigma > 100.0)
					return 0.0; // out of bounds!

				double sqt = sigma * qt;
				double d1 = logsxrt / sqt + 0.5 * sqt;
				double d2 = d1 - sqt;
			
				double sprice = Sr * nd(d1) - exprtx *nd(d2);
				
				double errr = callprice - sprice;
				if (Math.Abs(errr) < (0.0005) )
					return sigma; // done NR
				
				double vega = Ntag(d1) * Sr * qt; // n'(d1) * Sr * sqrt(t)
				if (Math.Abs(vega) < 0.0000000001) return 0.0;
				
				sigma += errr/vega; // Newton - Raphson step
			}
			return 0.0; // Error - NR not converge
		}
		

		public double CalcImpliedVolatility(bool iscall, double price)
		{
			// The solvers compare against the per-unit price, so the multiplier is removed first.
			price /= Mult; // out of multiplier
			if (iscall)
				return CalcCallImpliedVolatility(price);
			return CalcPutImpliedVolatility(price);
		}
		
		/// <summary>
		/// Given an option and sigma, calc the stock price. 
		/// Solution with Newton-Raphson works on x = SN(d1) - Xe^rtN(d2) with initial guess moneyness given to the price:
		/// x = SN(d1) - Xe^rtN(d2)
		/// </summary>
		public double CalcImpliedStockPrice(bool iscall, double price, double sigma)
		{
			if (price <= 0d || double.IsNaN(price) || sigma <=0 || double.IsNaN(sigma))
				return 0.0;
			
			// moneyness to premium. 
			double opsr = X + price / Mult;
			if (!iscall) opsr = -price / Mult + X;
			
			// 20 iterations max
			for(int i = 0;i<20;i++)
			{
				// backup
				double xSr = Sr;
				double xlogsxrt = logsxrt;
				double xexprtx = exprtx;

				// set out estimated stock price (during an iteration of Newton Raphson)
				Sr = opsr;
				logsxrt = Math.Log(Sr/X) + rt;
				exprtx = Math.Exp(-rt)*X;
				
				// Both currPrice and delta include Mult, so it cancels in the step below.
				double currPrice = CalcBSPrice(iscall, sigma, out double delta,out _,out _, out _,out _,out _);
				// restore
				Sr = xSr;
				logsxrt = xlogsxrt;
				exprtx = xexprtx;

				// compute premium for given price
				if (Math.Abs(price-currPrice) < 0.000001)
					return opsr * Math.Exp(baser*t);

				// A zero price leaves delta at 0, which ends the search here.
				if (Math.Abs(delta) < 0.00001) 
					return 0.0;

				opsr -= (currPrice - price) / delta; // Newton - Raphson step
			}
			return 0.0;
		}
		
		/// <summary>
		/// Call - Put Parity.
		/// Given a call exercise price equal to put, and put price of put.
		/// call =put + So-Det(X)
		/// where Det(X) = e^(-r*t)*X
		/// </summary>
		public double CalcCallPutParity(double parityOptPrice, bool iscall)
		{
			if (double.IsNaN(parityOptPrice)) return double.NaN;
			// Parity says call = put + (Sr - e^(-rt)X), scaled here by the multiplier.
			if (iscall)
				return parityOptPrice + (Sr - exprtx)*Mult;
			// call = put + S - e^(-r*t)X
			return parityOptPrice - (Sr - exprtx)*Mult;
			// put = call + e^(-r*t)X - So
 
		}
		
		public void CalcSynthetic(bool isCall,double price, double parityOptPrice,
		                          out double cashFlow,out double syntheticContract, out double syntheticCurrent, out double opsyir, out double opsyyr)
		{
			cashFlow = syntheticContract = syntheticCurrent = opsyir = opsyyr = double.NaN;
			if (isCall && !double.IsNaN(parityOptPrice) && !double.IsNaN(price))
			{
				cashFlow = parityOptPrice - price;
				syntheticContract = X - ((cashFlow/Mult) * Math.Exp(rt));
				syntheticCurrent = syntheticContract / Math.Exp((r-baser)*t);			
			
				// Equivalent Rate
				opsyir = syntheticContract / Sr - 1;
				try
				{
					opsyyr = Math.Pow(syntheticContract / Sr, 1/t) - 1;
				}
				catch
				{	
				}
			}
		}
		
		public double CalcFuturePrice(double price,double cmdPrice,double iRate,double baseCurrInterest,double days,double mult,out double impliedIrate, out double impliedCmdPrice)
		{
			double result = double.NaN;
			impliedCmdPrice = double.NaN;
			impliedIrate = double.NaN;
			try 
			{
				// A non-positive day count is treated as one day, and a near-zero multiplier as 1.
				if (days <= 0) days = 1;
				if (mult <= 0.0000000001) mult = 1.0;
				double t = days / 365.0;
				
				// Stock =  value of each exotic futures unit
				double Sr = mult * cmdPrice / Math.Pow(1+ baseCurrInterest, t);
				
				double Exr = Math.Pow(1 + iRate,t);
				result = Sr * Exr;

				if (price != 0.0 && result != 0.0)
				{
					// Com. Price = (mult * cmdPrice) / (1 + z)^t X  units
					impliedIrate = Math.Pow(price / Sr, 1/t) - 1;
					impliedCmdPrice = cmdPrice * (price / result);
				}
			}
			catch (Exception)
			{
			}
			
			return result;
		}
		
		private static double nd(double x)
		{
			// N(x) = 1 - N(-x), x > 0
			bool flag = (x < 0.0);
			if (flag) 
				x = -x;
			
			double n = 1 / (1+  0.2316419*x);
			// This polynomial is only applied for x >= 0. Negative inputs come back through N(x) =
			// 1 - N(-x).
			double f = 1 - n * (0.31938153-0.356563782*n+1.781477937*n*n-1.821255978*n*n*n+1.330274429*n*n*n*n) * 
				Math.Exp (-x*x/2)  * sqrt1over2pi;

			if (flag) 
				f = 1-f;
			
			return f;
		}
		
		private static double Ntag(double x)
		{
			return sqrt1over2pi * Math.Exp(-x*x/2);
		}
		
		
		
		/// <summary>
		/// Call premium, put premium
		/// </summary>
		public double CalcPremia(bool isCall,double price)
		{
			if (Mult==0.0) return double.NaN;
			if (isCall)
			{
				if (Sr == 0.0) return double.NaN;
				return (Mult * X + price) / (Sr * Mult) - 1;
			}
			if (X == 0.0) return double.NaN;
			return (price + Sr*Mult)/(Mult*X) - 1;
		}
		
		public double CalcWarrantPremia(double price)
		{
			if (Stock == 0.0 || Mult == 0.0)
				return double.NaN;
			
			return (price + X * Mult) / (Stock * Mult) - 1;
		}
		

		/// <summary>
		/// call (Sr - X*e ^ (-r*t)), put (X*e^(-r*t) - Sr)
		/// </summary>
		public double CalcNaiveValue(bool isCall, double price)
		{
			if (price == 0 || double.IsNaN(price)) return double.NaN;
			if (isCall)
				return Mult * (Sr - exprtx);
			// put => (X*e^(-r*t) - Sr)
			return Mult * (exprtx - Sr);
		}
		
		public double CalcWarrantNaiveValue(double price)
		{
			if (price == 0 || double.IsNaN(price)) return double.NaN;
			// warrant =>  value = (S - X*e ^ (-r*t))
			return Mult * (Stock - exprtx);
		}

		/// <summary>
		/// rate = (X/(Sr-v))^(1/t) - 1
		/// </summary>
		public double CalcBalanceYield(bool isCall,double price)
		{
			if (Mult == 0.0 || t == 0.0) return double.NaN;
			if (isCall)
			{
				double optPrice = price/Mult;
				if (Sr == optPrice) return double.NaN;
				return Math.Pow(X / (Sr - optPrice), 1 / t) - 1;
			}
			return 0;
		}

		public double CalcWarrantBalanceYield(double price)
		{
			if (Mult == 0.0 || t == 0.0) return double.NaN;
			// R = (X/(S-V))^(1/t) - 1
			double optPrice = price / Mult;
			if (Stock == optPrice) return double.NaN; // can't divide by zero
			return Math.Pow(X / (Stock - optPrice), 1 / t) - 1;
		}
		
	}
}
