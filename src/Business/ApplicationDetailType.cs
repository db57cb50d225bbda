using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// What the application, inspection and review detail types share: a page of details with its
	/// add-on condition and milestone, and the access item of its access group.
	/// </summary>
	public interface IDetailType : IComponent
	{
		string Description { get; set; }

		/// <summary>The full type name of the detail page ("Namespace.Class"); null when it has none.</summary>
		string ClassName { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		bool IsShownInStartApplication { get; set; }
		int DisplayOrder { get; set; }
		IAccessItem AccessItem { get; set; }
	}

	/// <summary>
	/// An application detail type: a page of extra details an application of a type may have.
	/// </summary>
	public interface IApplicationDetailType : IDetailType
	{
		int ApplicationDetailTypeKey { get; set; }
		IApplicationType ApplicationType { get; set; }
	}

	public interface IApplicationDetailTypeCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		int AddOnProcessState { get; set; }
	}
	#endregion

	#region DetailType
	/// <summary>
	/// The base of the detail types: the properties they share.
	/// </summary>
	public abstract class DetailType : Component, IDetailType
	{
		#region Properties
		public string Description { get; set; }
		public string ClassName { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }

		public IEventHandler AddOnConditionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}

		public IApplicationProcessState AddOnProcessState
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}

		public bool IsShownInStartApplication { get; set; }
		public int DisplayOrder { get; set; }

		[Column("ACCESSID")]
		public IAccessItem AccessItem
		{
			get { return Ref<IAccessItem>(); }
			set { SetRef(value); }
		}
		#endregion
	}
	#endregion

	#region ApplicationDetailType
	/// <summary>
	/// An application detail type.
	/// </summary>
	[Table("PROJAPPLDETAILTYPE", Key = "ApplicationDetailTypeKey")]
	public class ApplicationDetailType : DetailType, IApplicationDetailType
	{
		#region Properties
		[Column("PROJAPPLDETAILTYPEKEY")]
		public int ApplicationDetailTypeKey { get; set; }

		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// Application detail types; filtered by the properties that are set.
	/// </summary>
	public class ApplicationDetailTypeCollection : ComponentCollection<ApplicationDetailType>, IApplicationDetailTypeCollection
	{
		public int ApplicationType { get; set; }
		public int AddOnProcessState { get; set; }
	}
	#endregion
}
