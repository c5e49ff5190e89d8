/*
 * Adds conversion fields to the bond record; building from a BondRec copies only the base fields,
 * so the conversion fields keep their defaults.
 */
namespace Lanralin.FinMath.Bond
{
    public class ConvertBondRec : BondRec
    {
        public long convert_base_code_1;
        public long convert_base_code_2;
        public double convert_rel_1;
        public double convert_rel_2;
        public CouponDate convert_last_date = new CouponDate();
        public ConvertBondRec()
        {
        }
        public ConvertBondRec(BondRec b0) : base(b0)
        { 
        }

    }
}
