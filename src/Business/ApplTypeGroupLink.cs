using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// The link of an application type to a filter group.
	/// </summary>
	public interface IApplTypeGroupLink : IComponent
	{
		int ApplTypeGroupLinkKey { get; set; }
		int FilterGroup { get; set; }
		IApplicationType ApplicationType { get; set; }
	}

	public interface IApplTypeGroupLinkCollection : IComponentCollection
	{
		int FilterGroup { get; set; }
	}
	#endregion

	#region ApplTypeGroupLink
	/// <summary>
	/// The link of an application type to a filter group.
	/// </summary>
	[Table("PROJAPPLTYPEGROUPLINK", Key = "ApplTypeGroupLinkKey")]
	public class ApplTypeGroupLink : Component, IApplTypeGroupLink
	{
		#region Properties
		public int ApplTypeGroupLinkKey { get; set; }
		public int FilterGroup { get; set; }
		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// ApplTypeGroupLink collection.
	/// </summary>
	public class ApplTypeGroupLinkCollection : ComponentCollection<ApplTypeGroupLink>, IApplTypeGroupLinkCollection
	{
		public int FilterGroup { get; set; }
	}
	#endregion
}
