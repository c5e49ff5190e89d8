/*
 * Holds one row of a bond cash-flow schedule: its payment date and ex-date plus the redemption,
 * coupon and receipt amounts, with Clone giving a copy whose dates are new CouponDate instances
 * rather than shared ones.
 */
using System;

namespace Lanralin.FinMath.Bond
{
	public class BondFlowRec : ICloneable
	{
		/// <summary>
		/// Both dates start as new CouponDate objects, so a newly constructed record has non-null
		/// dates.
		/// </summary>
		private CouponDate m_Date = new CouponDate() ;
		private double m_Redemption;
		private double m_Coupon;
		private double m_TaxedCoupon;
		private double m_CorrectedCoupon;
		private double m_Receipt;
		private double m_NominalReceipt;
		private double m_RealReceipt ;

		private CouponDate m_XDate = new CouponDate() ;

		public CouponDate Date
		{
			get { return m_Date; }
			set { m_Date = value; }
		}

		public double Redemption
		{
			get { return m_Redemption; }
			set { m_Redemption = value; }
		}

		public double Coupon
		{
			get { return m_Coupon; }
			set { m_Coupon = value; }
		}

		public double TaxedCoupon
		{
			get { return m_TaxedCoupon; }
			set { m_TaxedCoupon = value; }
		}

		public double CorrectedCoupon
		{
			get { return m_CorrectedCoupon; }
			set { m_CorrectedCoupon = value; }
		}

		public double Receipt
		{
			get { return m_Receipt; }
			set { m_Receipt = value; }
		}

		/// <summary>
		/// CouponReceipt and RedemptionReceipt can be set only inside this assembly, unlike
		/// Receipt.
		/// </summary>
		public double CouponReceipt { get; internal set; }

		public double RedemptionReceipt { get; internal set; }

		public double NominalReceipt
		{
			get { return m_NominalReceipt; }
			set { m_NominalReceipt = value; }
		}

		public double CouponNominalReceipt { get; internal set; }

		public double RedemptionNominalReceipt { get; internal set; }

		public double RealReceipt
		{
			get { return m_RealReceipt; }
			set { m_RealReceipt = value; }
		}

		public CouponDate XDate
		{
			get { return m_XDate; }
			set { m_XDate = value; }
		}

		#region ICloneable Members

		/// <summary>
		/// The explicit interface member forwards to the typed Clone, so both paths produce the
		/// same copy.
		/// </summary>
		object ICloneable.Clone()
		{
			return (Clone());
		}

		/// <summary>
		/// Virtual so a subclass can extend the copy; every field is copied, and the two dates are
		/// rebuilt through the CouponDate constructor so the copy does not share CouponDate objects
		/// with the original.
		/// </summary>
		public virtual BondFlowRec Clone()
		{
			BondFlowRec b = new BondFlowRec() ;
			b.Date = new CouponDate(this.Date) ;
			b.Redemption = this.Redemption ;
			b.Coupon = this.Coupon ;
			b.TaxedCoupon = this.TaxedCoupon ;
			b.CorrectedCoupon = this.CorrectedCoupon ;
			b.Receipt = this.Receipt ;
			b.CouponReceipt = this.CouponReceipt ;
			b.RedemptionReceipt = this.RedemptionReceipt ;
			b.NominalReceipt = this.NominalReceipt ;
			b.RedemptionNominalReceipt = this.RedemptionNominalReceipt ;
			b.CouponNominalReceipt = this.CouponNominalReceipt ;
			b.RealReceipt = this.RealReceipt ;
			b.XDate = new CouponDate(this.XDate);
			return (b) ;
		}

		#endregion
	}
}
