using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A review type of an application type.
	/// </summary>
	public interface IReviewType : IComponent
	{
		int ReviewTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		IApplicationType ApplicationType { get; set; }
	}

	public interface IReviewTypeCollection : IComponentCollection
	{
	}
	#endregion

	#region ReviewType
	/// <summary>
	/// A review type; its natural key is its code within its application type.
	/// </summary>
	[Table("PROJREVIEWTYPE", Key = "ReviewTypeKey", Id = "Code,ApplicationType")]
	public class ReviewType : Component, IReviewType
	{
		#region Properties
		public int ReviewTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }

		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// Review types.
	/// </summary>
	public class ReviewTypeCollection : ComponentCollection<ReviewType>, IReviewTypeCollection
	{
	}
	#endregion
}
