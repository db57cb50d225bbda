// Stand-in for the framework: objects of other modules the Project module refers to (billing's
// bill types, code enforcement's status codes), kept as components in the data store.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	public interface IBillType : IComponent
	{
		int BillTypeKey { get; set; }
		string Description { get; set; }
	}

	/// <summary>
	/// A bill type of the billing module.
	/// </summary>
	[Table("BILLTYPE", Key = "BillTypeKey")]
	public class BillType : Component, IBillType
	{
		public int BillTypeKey { get; set; }
		public string Description { get; set; }
	}
}

namespace Welririx.CDR.CodeEnforcement
{
	public interface IStatusCode : IComponent
	{
		string Code { get; set; }
		Result CheckInDatabase();
	}

	/// <summary>
	/// A case status code of the code enforcement module.
	/// </summary>
	[Table("CESTATUSCODE", Key = "Code")]
	public class StatusCode : Component, IStatusCode
	{
		public string Code { get; set; }
		public string Description { get; set; }

		public Result CheckInDatabase()
		{
			return LoadByKey();
		}
	}
}
