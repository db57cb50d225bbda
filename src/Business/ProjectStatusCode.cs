using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A project status code, with its access item.
	/// </summary>
	public interface IProjectStatusCode : IComponent
	{
		int ProjectStatusCodeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	/// <summary>
	/// The link of a status code to an application type.
	/// </summary>
	public interface IStatusCodeLink : IComponent
	{
		int StatusCodeLinkKey { get; set; }
		int ApplicationTypeKey { get; set; }
		IProjectStatusCode StatusCode { get; set; }
	}
	#endregion

	#region ProjectStatusCode
	/// <summary>
	/// A project status code; its natural key is its code.
	/// </summary>
	[Table("PROJSTATUSCODE", Key = "ProjectStatusCodeKey", Id = "Code")]
	public class ProjectStatusCode : Component, IProjectStatusCode
	{
		#region Properties
		public int ProjectStatusCodeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }

		[Column("ACCESSID")]
		public IAccessItem AccessItem
		{
			get { return Ref<IAccessItem>(); }
			set { SetRef(value); }
		}
		#endregion
	}
	#endregion

	#region StatusCodeLink
	/// <summary>
	/// A status code defined for an application type.
	/// </summary>
	[Table("PROJSTATUSCODELINK", Key = "StatusCodeLinkKey", Id = "ApplicationTypeKey,StatusCode")]
	public class StatusCodeLink : Component, IStatusCodeLink
	{
		#region Properties
		public int StatusCodeLinkKey { get; set; }
		public int ApplicationTypeKey { get; set; }

		public IProjectStatusCode StatusCode
		{
			get { return Ref<IProjectStatusCode>(); }
			set { SetRef(value); }
		}
		#endregion
	}
	#endregion
}
