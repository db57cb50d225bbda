using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// An inspection type of an application type.
	/// </summary>
	public interface IInspectionType : IComponent
	{
		int InspectionTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		IApplicationType ApplicationType { get; set; }
	}

	public interface IInspectionTypeCollection : IComponentCollection
	{
	}
	#endregion

	#region InspectionType
	/// <summary>
	/// An inspection type; its natural key is its code within its application type.
	/// </summary>
	[Table("PROJINSPECTIONTYPE", Key = "InspectionTypeKey", Id = "Code,ApplicationType")]
	public class InspectionType : Component, IInspectionType
	{
		#region Properties
		public int InspectionTypeKey { get; set; }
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
	/// Inspection types.
	/// </summary>
	public class InspectionTypeCollection : ComponentCollection<InspectionType>, IInspectionTypeCollection
	{
	}
	#endregion
}
