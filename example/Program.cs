using System;
using System.IO;
using Lanralin.FinMath.Bond;
using Lanralin.FinMath.BScalc;

// Holiday calendars from the ISO-8859-8 holidays file beside the program.
var calendars = new BizDaysDictionary();
calendars.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "holidays.xml"));

// A simple bond, two coupons a year, on those calendars.
var bond = new BondRec();
bond.SetHolidays(calendars.GetDefaultBizDays(), calendars.GetDefaultTradeDays());
bond.SetSimpleBond(4.0, 2, new DateTime(2026, 3, 21), new DateTime(2021, 3, 21), new DateTime(2021, 9, 21));
Console.WriteLine($"Redemption date: {bond.RedemptionDate.Date:dd/MM/yyyy}");
Console.WriteLine($"Next coupon date: {bond.NextCouponDates[0].Date:dd/MM/yyyy}");

// CPI inflation from a CPI date of 15/01/2026 to 10/04/2026.
var inflation = new InflationSet();
inflation.InitInflation(100.0, new DateTime(2026, 1, 15), "1 1 1 1 1 1 1 1 1 1 1 1", 2.4, "2026/02=0.5;2026/03=0.3;2026/04=0.2");
Console.WriteLine($"CPI inflation to 10/04/2026: {inflation.GetInflation("cpi", new DateTime(2026, 4, 10), double.NaN, out _):F4}%");

// Nelson-Siegel zero-coupon yield at 5 years.
var ns = new NSParms(2.0, 5.0, -1.0, 0.5);
Console.WriteLine($"Nelson-Siegel yield at 5 years: {ns.zcYield(5.0):F4}%");

// Black-Scholes call: S=100, X=100, one year, 5% continuous rate, sigma 20%.
var bs = new BSComputations();
bs.Init(100.0, 100.0, Math.Exp(0.05) - 1.0, 365, 1.0);
double call = bs.CalcBSPrice(true, 0.2, out double delta, out _, out _, out _, out _, out _);
Console.WriteLine($"Call price: {call:F4}, delta: {delta:F4}");
Console.WriteLine($"Implied volatility: {bs.CalcImpliedVolatility(true, call):F4}");
