/*
 * Holds the static description of a bond (its kind, coupon, dates, variable-coupon and linkage
 * inputs, ex-date rules, taxes and holiday calendars) as public fields that other code reads and
 * writes directly. The setter methods each fill a related group of fields. SetVarBond builds on
 * SetSimpleBond: the simple setup runs first, and the variable-coupon values and kind are then
 * laid over it. The copy constructor walks the instance fields by reflection. It gives the copy
 * its own CouponDate objects and lists, shares strings and BizDays calendars, and throws on any
 * field type it does not handle.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Lanralin.FinMath.Bond
{
    public class BondRec
    {
        public enum BondXDateKind {None = 0,Days=1, DayOfMonth = 2 };
        public enum BondType { None =0,Goverment,Concern,Convert}
        public enum VariableCouponType { None = 0, Calced, Const_Flow }
        public enum CouponComputationKind
        {
            DivEqualCoupon, //Calculate a coupon by dividing the equal coupon by k
            PowPerDay, //Calc a copoun by raising the ratio of the Ry per coupoun group length
            PowEqualCoupon, //Calculate a coupon by raising the ratio of the equal coupon
            DivPerDay //Calculate a coupon by dividing the Ry for a coupoun group length by days
        }
        /**
         * Bond record constructor.
         */
        public BondRec()
        {
        }

        /// <summary>
        /// Copies every public and non-public instance field declared on BondRec or its bases.
        /// Because it reflects over typeof(BondRec), fields added by a subclass are not visited.
        /// Value-type fields are copied by value, and each CouponDate and each list entry is
        /// rebuilt through the CouponDate copy constructor.
        /// </summary>
        public BondRec(BondRec b0)
        {
            Type t = typeof(BondRec);
            FieldInfo[] fields = t.GetFields(
                           BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo fi in fields)
            {
                // Any new reference-typed field needs its own branch below, or every copy reaches
                // the throw at the end.
                if (fi.FieldType.IsValueType)
                {
                    object o = fi.GetValue(b0);
                    fi.SetValue(this, o);
                }
                else if (fi.FieldType == typeof(CouponDate))
                {
                    CouponDate d = fi.GetValue(b0) as CouponDate;
                    fi.SetValue(this, new CouponDate(d));
                }
                else if (fi.FieldType == typeof(List<CouponDate>))
                {
                    // le is dereferenced for Count, so a null list field in b0 throws here.
                    List<CouponDate> le = fi.GetValue(b0) as List<CouponDate>;
                    List<CouponDate> vals = new List<CouponDate>();
                    for (int i = 0; i < le.Count; i++)
                    {
                        vals.Add(new CouponDate(le[i]));
                    }
                    fi.SetValue(this, vals);

                }
                else if (fi.FieldType == typeof(string))
                {
                    string s = fi.GetValue(b0) as string;
                    fi.SetValue(this, s);
                }
                else if (fi.FieldType == typeof(BizDays))
                {
                    BizDays bd = fi.GetValue(b0) as BizDays;
                    // The calendar object is shared with b0, not duplicated, so changes to it show
                    // in both records.
                    fi.SetValue(this, bd);
                }
                else
                {
                    // Reached for any field type not matched above, such as a newly added
                    // class-typed field.
                    throw new CoupException("BondRec copy con - unknown type");
                }
            }
        }
        public void SetHolidays(BizDays bizHolidays, BizDays tradeHolidays)
        {
            BizHolidays = bizHolidays;
            TradeHolidays = tradeHolidays;
        }

        /// <summary>
        /// Sets the fixed yearly coupon and the redemption, issue and first-payment dates, then
        /// builds the extra coupon dates from payNum, the number of payments a year.
        /// </summary>
        public void SetSimpleBond(double yearlyCoup, int payNum, DateTime redemption, DateTime issueDate, DateTime firstPayDate)
        {
            BizDays bd = this.BizHolidays;
            if (BizHolidays == null)
            {
                BizHolidays = new BizDays();
            }

            CouponPerYear = yearlyCoup;
            RedemptionDate = new CouponDate(bd, redemption, false);
            BondIssueDate = new CouponDate(bd, issueDate, false);
            FirstPaymentDateAfterIssue = new CouponDate(bd, firstPayDate, false);

            // Fill list of the next dates for flow
            if (payNum < 1 || payNum > 4)
            {
                // A payNum outside 1 to 4 throws, but only after CouponPerYear and the three dates
                // above have already been assigned.
                throw new CoupException("Fail to set Simple bond rec");
            }
            // With payNum 1 the existing NextCouponDates list is left untouched.
            if (payNum > 1)
            {
                NextCouponDates = new List<CouponDate>();
                // Each entry starts as a copy of RedemptionDate and gets AddMonths(months*(i+1)).
                // For example, payNum 4 gives months 3 and offsets of 3, 6 and 9 months, which is
                // payNum-1 dates; payNum 3 gives offsets of 4 and 8.
                int months = 12 / payNum;
                for (int i = 0; i < payNum - 1; i++)
                {
                    CouponDate d = new CouponDate(RedemptionDate);
                    d.AddMonths(months * (i + 1));
                    NextCouponDates.Add(d);
                }
            }
            // SetVarBond depends on this reset and overrides the value right after calling this
            // method.
            IsVariableCoupon = VariableCouponType.None;
        }
        /// <summary>
        /// Variable bond Record
        /// </summary>
        public void SetVarBond(double nextCoup, double nextExpectedCoup, int payNum, DateTime redemption, DateTime issueDate, DateTime firstPayDate)
        {
            // Runs the simple setup first with NaN as the yearly coupon, so CouponPerYear stays
            // NaN for variable bonds. The Calced kind must be set after this call, which resets it
            // to None.
            SetSimpleBond(double.NaN,payNum, redemption, issueDate, firstPayDate);
            NextVariableCoupon = nextCoup;
            NextExpectedVariableCoupon = nextExpectedCoup;
            IsVariableCoupon = BondRec.VariableCouponType.Calced;

        }

        public void SetVarBondBase(double baseInterest, double biasToBase, double minVarCoup)
        {
            BaseVariableCoupon = baseInterest;
            BiasToVariableInterest = biasToBase;
            MinVariableCoupon = minVarCoup;
        }
        /// <summary>
        /// The known value's date goes into linkedAssetKnownDate; LinkAssetBaseDate is not set
        /// here.
        /// </summary>
        public void SetLinked(string linkedAsset, double linkedBaseValue, double linkedKnownValue, DateTime linkedKnownDate)
        {
            LinkAsset = linkedAsset;
            LinkAssetBaseValue = linkedBaseValue;
            LinkedAssetKnownValue = linkedKnownValue;
            linkedAssetKnownDate = linkedKnownDate;
        }

        /// <summary>
        /// XDateKind picks whether XDays counts days or names a day of the month.
        /// </summary>
        public void SetXDate(BondXDateKind kind, int day, bool moveXForward)
        {
            XDateKind = kind;
            XDays = day;
            MoveXForward =  moveXForward;
        }

        public void SetTax(double coupTax, double gainTax)
        {
            Tax = coupTax;
            CapitalGainTax = gainTax;
        }

        public BondType BondKind;
        public bool IsPrivate;
        public int Code;
        public string Name;
        public double FirstCoupon;
        public double PrincipalPercentPerYear;
        public double Principal_PercentFinalYear;
        public string LinkAsset;
        public double LinkagePercent;
        public double CouponPerYear;
        public VariableCouponType IsVariableCoupon;

        public bool MoveXForward = true;
        public BondXDateKind XDateKind = BondXDateKind.Days;
        
        public CouponDate RedemptionDate = new CouponDate();
        public List<CouponDate> NextCouponDates = new List<CouponDate>();
        public CouponDate StartPrincipalDate = new CouponDate();//start gradual redemption date
        
        /// <summary>
        /// NaN marks the linkage values as unset until SetLinked fills them.
        /// </summary>
        public double LinkAssetBaseValue = double.NaN;
        public DateTime LinkAssetBaseDate = DateTime.MinValue;
        public double LinkedAssetKnownValue = double.NaN;
        public DateTime linkedAssetKnownDate = DateTime.MinValue;
        public CouponDate EarlyRedemptionDate = new CouponDate();//redemption
        /// <summary>
        /// Early redemption counts as set whenever the date's Date differs from DateTime.MinValue.
        /// </summary>
        public bool IsEarlyRedemption { get { return EarlyRedemptionDate.Date != DateTime.MinValue; } }
        public CouponDate ForcedEarlyRedemptionDate = new CouponDate();
        public CouponDate BondIssueDate = new CouponDate();

        public int XDays = int.MinValue; //no x date by default
        public string VariableCouponLinkAsset = "";//LINKED ASSET FOR COUPONS IN RATE %

        
        public double BaseVariableCoupon = double.NaN; //BASE COUPON FOR RATE IN EVERY PERIOD
        public double NextVariableCoupon = double.NaN;//REAL PAY BACK RATE FOR NEXT PERIOD
        public double NextExpectedVariableCoupon = double.NaN; //PAY BACK RATE ACTUALLY USED IN COUPON CALCULATION

        public double BiasToVariableInterest = 0.0;//BIAS FOR RATE
        public double MinVariableCoupon = 0.0;//MINIMUM BACK RATE

        public CouponDate FirstPaymentDateAfterIssue = new CouponDate();

        public string SeriesName;		//short name of series
        public int Sector;
        public double Tax;
        public string Remark = string.Empty;
        public double ParValue;

        /// <summary>
        /// Names of the calendars only; the BizDays objects below are assigned separately, for
        /// example through SetHolidays.
        /// </summary>
        public String BizHolidaysName= "ISR_BIZ";
        public String TradeHolidaysName = "ISR_TRADE";
        public BizDays BizHolidays = new BizDays();
        public BizDays TradeHolidays = new BizDays();
        public string FixedFlow;
        public string MaalotRating;
        public string PrivateRating;
        public bool NegInflation;
        public CouponComputationKind CouponKind;
        
        public double CapitalGainTax = 20; //20%
        public double FlowMult = 1d;

        public double DisagioRate = 0.0;

        public string GetLinkAsset()
        {
            // The literal "nominal" means no linkage, so callers get an empty string; any other
            // value, null included, is returned unchanged.
            if (LinkAsset == "nominal")
                return string.Empty;

            return LinkAsset;
        }
        public bool IsCalcedAsVariable()
        {
            // Const_Flow and None both give false.
            return IsVariableCoupon == BondRec.VariableCouponType.Calced;
        }
    }
}
