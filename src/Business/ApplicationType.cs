using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// The key of an application type, as other objects refer to it.
	/// </summary>
	public interface IApplicationTypeBase : IComponent
	{
		int ApplicationTypeKey { get; set; }
	}

	/// <summary>
	/// An application type: a kind of permit application.
	/// </summary>
	public interface IApplicationType : IApplicationTypeBase
	{
		/// <summary>The type's name (its natural key).</summary>
		string ApplicationType { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	public interface IApplicationTypeCollection : IComponentCollection
	{
	}
	#endregion

	#region ApplicationType
	/// <summary>
	/// An application type. Key 1 is the "none" row.
	/// </summary>
	[Table("PROJAPPLTYPE", Key = "ApplicationTypeKey", Id = "ApplicationType")]
	public class ApplicationType : Component, IApplicationType
	{
		#region Fields
		private string m_ApplicationType;
		#endregion

		#region Properties
		[Column("PROJAPPLTYPEKEY")]
		public int ApplicationTypeKey { get; set; }

		string IApplicationType.ApplicationType
		{
			get { return m_ApplicationType; }
			set { m_ApplicationType = value; }
		}

		public string Description { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		#endregion
	}

	/// <summary>
	/// Application types.
	/// </summary>
	public class ApplicationTypeCollection : ComponentCollection<ApplicationType>, IApplicationTypeCollection
	{
	}
	#endregion
}
