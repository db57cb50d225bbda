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

		/// <summary>Removes the copies of the code's access item from the virtual access groups.</summary>
		Result RemoveVirtualItems();
	}

	public interface IProjectStatusCodeCollection : IComponentCollection
	{
	}

	/// <summary>
	/// The link of a status code to an application type.
	/// </summary>
	public interface IStatusCodeLink : IComponent
	{
		int StatusCodeLinkKey { get; set; }
		IApplicationType ApplicationTypeKey { get; set; }
		IProjectStatusCode StatusCode { get; set; }
		Result AddStatusLink();
		Result DeleteStatusLink();
	}

	public interface IStatusCodeLinkCollection : IComponentCollection
	{
		int ApplicationTypeKey { get; set; }
		int StatusCode { get; set; }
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

		#region Methods
		/// <summary>Refuses (code 6012) to delete a code that an application type still uses.</summary>
		public override Result Delete()
		{
			StatusCodeLinkCollection links = new StatusCodeLinkCollection();
			links.StatusCode = ProjectStatusCodeKey;
			links.Load();
			if (links.Count > 0)
			{
				return new Result(this, 6012, ResultSeverity.Error, "Status code " + Code + " is used by an application type.");
			}
			return base.Delete();
		}

		public Result RemoveVirtualItems()
		{
			Result result = Result.Success;
			AccessItemCollection copies = new AccessItemCollection();
			copies.SourceId = AccessItem.AccessId;
			if (AccessItem.AccessId > 1 && copies.Load().IsSuccess)
			{
				foreach (AccessItem copy in copies)
				{
					result += copy.Delete();
				}
			}
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Project status codes.
	/// </summary>
	public class ProjectStatusCodeCollection : ComponentCollection<ProjectStatusCode>, IProjectStatusCodeCollection
	{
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

		public IApplicationType ApplicationTypeKey
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}

		public IProjectStatusCode StatusCode
		{
			get { return Ref<IProjectStatusCode>(); }
			set { SetRef(value); }
		}
		#endregion

		#region Methods
		public Result AddStatusLink()
		{
			return Add();
		}

		public Result DeleteStatusLink()
		{
			return Delete();
		}
		#endregion
	}

	/// <summary>
	/// Status code links; filtered by the properties that are set.
	/// </summary>
	public class StatusCodeLinkCollection : ComponentCollection<StatusCodeLink>, IStatusCodeLinkCollection
	{
		public int ApplicationTypeKey { get; set; }
		public int StatusCode { get; set; }
	}
	#endregion
}
