using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// The application type a milestone belongs to.
	/// </summary>
	public interface IApplicationProcessStateBase : IComponent
	{
		IApplicationType ApplicationType { get; set; }
	}

	/// <summary>
	/// A milestone (process state) of an application type.
	/// </summary>
	public interface IApplicationProcessState : IApplicationProcessStateBase
	{
		int ProcessStateKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
	}

	public interface IApplicationProcessStateCollection : IComponentCollection
	{
	}
	#endregion

	#region ApplicationProcessState
	/// <summary>
	/// A milestone; its natural key is its code within its application type. Key 1 is the blank milestone.
	/// </summary>
	[Table("PROJPROCESSSTATE", Key = "ProcessStateKey", Id = "Code,ApplicationType")]
	public class ApplicationProcessState : Component, IApplicationProcessState
	{
		#region Properties
		public int ProcessStateKey { get; set; }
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
	/// Milestones.
	/// </summary>
	public class ApplicationProcessStateCollection : ComponentCollection<ApplicationProcessState>, IApplicationProcessStateCollection
	{
	}
	#endregion
}
