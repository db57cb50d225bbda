// Stand-in for the framework's common CDR layer: the fee library (library fee types and the fees
// charged with them), kept as components in the data store.
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
	#region Interfaces
	public interface IFeeType : IComponent
	{
		int FeeTypeKey { get; set; }
		string FeeCode { get; set; }
		string FeeDescription { get; set; }
		CDRProductFamily CDRProductFamily { get; set; }
		ApplicationFeeType FeeClass { get; set; }
		bool AutoLoad { get; set; }
	}

	public interface IFeeCollection : IComponentCollection
	{
		Result LoadByFeeType(int feeTypeKey, int productFamily);
	}
	#endregion

	#region FeeType
	/// <summary>
	/// A library fee type of a product family (its class is the library's, CDRLibrary.FeeType).
	/// </summary>
	public class FeeType : CDRLibrary.FeeType
	{
	}
	#endregion

	#region Fees
	/// <summary>
	/// A fee charged with a library fee type.
	/// </summary>
	[Table("CDRFEE", Key = "FeeKey")]
	public class Fee : Component
	{
		public int FeeKey { get; set; }
		public int FeeTypeKey { get; set; }
		public CDRProductFamily CDRProductFamily { get; set; }
		public decimal Amount { get; set; }
	}

	/// <summary>
	/// Fees.
	/// </summary>
	public class FeeCollection : ComponentCollection<Fee>, IFeeCollection
	{
		/// <summary>Loads the fees charged with a fee type in a product family.</summary>
		public Result LoadByFeeType(int feeTypeKey, int productFamily)
		{
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR", "Fee.FeeTypeKey", ComparisonOperator.Equal, feeTypeKey));
			where.Add(new IDOperativeByCommonID("CDR", "Fee.CDRProductFamily", ComparisonOperator.Equal, productFamily));
			return Load(where);
		}
	}
	#endregion
}

namespace Welririx.CDR.CDRLibrary
{
	/// <summary>
	/// The library fee type as the module names it: a fee type of a product family; its natural key
	/// is its code within its family.
	/// </summary>
	[Table("CDRFEETYPE", Key = "FeeTypeKey", Id = "FeeCode,CDRProductFamily")]
	public class FeeType : Component, IFeeType
	{
		public int FeeTypeKey { get; set; }
		public string FeeCode { get; set; }
		public string FeeDescription { get; set; }
		public CDRProductFamily CDRProductFamily { get; set; }
		public ApplicationFeeType FeeClass { get; set; }

		/// <summary>Whether the fee type loads itself when first used; the stand-in loads on request only.</summary>
		[NotStored]
		public bool AutoLoad { get; set; }
	}
}
