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
		string AccessGroupName { get; set; }
		IAccessGroup AccessGroupParent { get; set; }
		int SourceGroupKey { get; set; }
		bool IsVirtual { get; set; }
		bool Display { get; set; }
		Result addAccessGrp(ref int groupId);
		Result UpdateAccessGroup();
		Result DeleteAccessGrp(int groupId);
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
		Result CopyGroups(int sourceGroupKey, int targetGroupKey, ref int count);
	}

	public interface IAccessItemCollection : IComponentCollection
	{
	}
	#endregion

	#region Classes
	/// <summary>
	/// An access group: a folder of access items, holding an item of its own name (its own
	/// permission) and its sub-groups.
	/// </summary>
	[Table("ACCESSGROUP", Key = "AccessGroupKey", Id = "AccessGroupName,AccessGroupParent")]
	public class AccessGroup : Component, IAccessGroup
	{
		[Column("ACCESSGROUPKEY")]
		public int AccessGroupKey { get; set; }
		public string AccessGroupName { get; set; }

		public IAccessGroup AccessGroupParent
		{
			get { return Ref<IAccessGroup>(); }
			set { SetRef(value); }
		}

		/// <summary>The template group it copies (for a virtual group, the group it mirrors).</summary>
		public int SourceGroupKey { get; set; }
		public bool IsVirtual { get; set; }
		public bool Display { get; set; }

		/// <summary>Adds the group with the item of its own name; answers its key.</summary>
		public Result addAccessGrp(ref int groupId)
		{
			Result result = Add();
			if (result.IsSuccess)
			{
				groupId = AccessGroupKey;
				result += new AccessItem { AccessName = AccessGroupName, AccessGroup = this, UserInfo = UserInfo }.Add();
			}
			return result;
		}

		public Result UpdateAccessGroup()
		{
			return Update();
		}

		/// <summary>Deletes a group with its items and sub-groups; a key of 1 or less names no group.</summary>
		public Result DeleteAccessGrp(int groupId)
		{
			Result result = Result.Success;
			if (groupId <= 1)
			{
				return result;
			}
			AccessItemCollection items = new AccessItemCollection { AccessGroup = groupId };
			items.Load();
			foreach (AccessItem item in items)
			{
				result += item.Delete();
			}
			AccessGroupCollection children = new AccessGroupCollection { AccessGroupParent = groupId };
			children.Load();
			foreach (AccessGroup child in children)
			{
				result += DeleteAccessGrp(child.AccessGroupKey);
			}
			return result + new AccessGroup { AccessGroupKey = groupId }.Delete();
		}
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

	/// <summary>
	/// Access groups; filtered by parent when AccessGroupParent is set.
	/// </summary>
	public class AccessGroupCollection : ComponentCollection<AccessGroup>, IAccessGroupCollection
	{
		public int AccessGroupParent { get; set; }

		/// <summary>Copies the items and sub-groups of a template group into another group; counts what it added.</summary>
		public Result CopyGroups(int sourceGroupKey, int targetGroupKey, ref int count)
		{
			Result result = Result.Success;
			AccessItemCollection items = new AccessItemCollection { AccessGroup = sourceGroupKey };
			items.Load();
			AccessGroup source = new AccessGroup { AccessGroupKey = sourceGroupKey };
			source.LoadByKey();
			foreach (AccessItem item in items)
			{
				if (item.AccessName != source.AccessGroupName)
				{
					result += new AccessItem { AccessName = item.AccessName, AccessGroup = new AccessGroup { AccessGroupKey = targetGroupKey }, GroupPermission = item.GroupPermission }.Add();
					count++;
				}
			}
			AccessGroupCollection children = new AccessGroupCollection { AccessGroupParent = sourceGroupKey };
			children.Load();
			foreach (AccessGroup child in children)
			{
				int copy = 0;
				AccessGroup target = new AccessGroup { AccessGroupName = child.AccessGroupName, AccessGroupParent = new AccessGroup { AccessGroupKey = targetGroupKey }, Display = child.Display };
				result += target.addAccessGrp(ref copy);
				count++;
				result += CopyGroups(child.AccessGroupKey, copy, ref count);
			}
			return result;
		}
	}

	/// <summary>
	/// Access items; filtered by the properties that are set.
	/// </summary>
	public class AccessItemCollection : ComponentCollection<AccessItem>, IAccessItemCollection
	{
		public int SourceId { get; set; }
		public int AccessGroup { get; set; }
	}
	#endregion
}
