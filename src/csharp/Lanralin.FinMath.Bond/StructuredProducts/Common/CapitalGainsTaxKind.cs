namespace Lanralin.FinMath.Bond
{
	/// <summary>
	/// Each Bond position could: Compute capital gains tax, Ignore CG Tax, None available for this kind of product.
	/// </summary>
	public enum CapitalGainsTaxKind {
		None,
		Calc,
		Ignore
	}
}
