// Stand-in for the framework's access control: access groups (a tree, with virtual groups that
// copy a source group) and the access items in them, kept as components in the data store.
using System;
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
	#region Interfaces
	public interface IAccessGroup : IComponent
	{
		int AccessGroupKey { get; set; }
		string Name { get; set; }
		IAccessGroup ParentGroup { get; set; }
		int SourceGroupKey { get; set; }
		bool IsVirtual { get; set; }
	}

	public interface IAccessItem : IComponent
	{
		int AccessId { get; set; }
		string AccessName { get; set; }
		IAccessGroup AccessGroup { get; set; }
		int SourceId { get; set; }
		bool GroupPermission { get; set; }
	}

	public interface IAccessGroupCollection : IComponentCollection
	{
	}

	public interface IAccessItemCollection : IComponentCollection
	{
	}
	#endregion

	#region Classes
	/// <summary>
	/// An access group: a folder of access items.
	/// </summary>
	[Table("ACCESSGROUP", Key = "AccessGroupKey", Id = "Name,ParentGroup")]
	public class AccessGroup : Component, IAccessGroup
	{
		[Column("ACCESSGROUPKEY")]
		public int AccessGroupKey { get; set; }
		public string Name { get; set; }

		public IAccessGroup ParentGroup
		{
			get { return Ref<IAccessGroup>(); }
			set { SetRef(value); }
		}

		/// <summary>For a virtual group: the group it copies.</summary>
		public int SourceGroupKey { get; set; }
		public bool IsVirtual { get; set; }
	}

	/// <summary>
	/// An access item: one permission in a group.
	/// </summary>
	[Table("ACCESSITEM", Key = "AccessId")]
	public class AccessItem : Component, IAccessItem
	{
		[Column("ACCESSID")]
		public int AccessId { get; set; }
		public string AccessName { get; set; }

		public IAccessGroup AccessGroup
		{
			get { return Ref<IAccessGroup>(); }
			set { SetRef(value); }
		}

		/// <summary>For a copy in a virtual group: the item it copies.</summary>
		public int SourceId { get; set; }
		public bool GroupPermission { get; set; }
	}

	public class AccessGroupCollection : ComponentCollection<AccessGroup>, IAccessGroupCollection
	{
	}

	/// <summary>
	/// Access items; filtered by source item when SourceId is set.
	/// </summary>
	public class AccessItemCollection : ComponentCollection<AccessItem>, IAccessItemCollection
	{
		public int SourceId { get; set; }
	}
	#endregion
}
