/*
 * Lists five tax modes; None is zero, hence the default value.
 */
namespace Lanralin.FinMath.Bond 
{
	public enum TaxMode {
		None,
		Gross,
		Net,
		RelativeGross,
		NetTaxRefine
	}
}
