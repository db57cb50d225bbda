// Stand-in for the framework: the signed-in user. The stand-in user is an administrator whose
// access checks answer from the access groups and items kept in the data store.
using System;
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core
{
	#region Provider
	/// <summary>The database platforms a provider may run on.</summary>
	public enum PlatformVendor
	{
		SqlServer,
		Oracle,
		InMemory
	}

	/// <summary>
	/// The user's data provider.
	/// </summary>
	public class Provider
	{
		public PlatformVendor PlatformVendor
		{
			get { return PlatformVendor.InMemory; }
		}

		public int GetInt(object value)
		{
			return Converter.CastToInt(value);
		}
	}
	#endregion

	#region UserInfo
	/// <summary>
	/// What a component knows of its user.
	/// </summary>
	public class UserInfo
	{
		private readonly Provider m_Provider = new Provider();

		public string UserName
		{
			get { return "admin"; }
		}

		public Provider UsersDefaultProvider
		{
			get { return m_Provider; }
		}
	}
	#endregion

	#region UserContext
	/// <summary>
	/// The signed-in user (CurrentUser of an applet).
	/// </summary>
	public class UserContext
	{
		private static readonly UserContext s_Current = new UserContext();
		private readonly UserInfo m_UserInfo = new UserInfo();

		public static UserContext Current
		{
			get { return s_Current; }
		}

		public UserInfo UserInfo
		{
			get { return m_UserInfo; }
		}

		public Provider GetProvider()
		{
			return m_UserInfo.UsersDefaultProvider;
		}

		/// <summary>The path of an access item: the names of its group and the groups above it, then its own name.</summary>
		public Result GetAccessPath(int accessId, ref IList<string> path)
		{
			AccessItem item = new AccessItem { AccessId = accessId };
			if (!item.LoadByKey().IsSuccess || !item.IsLoaded)
			{
				return new Result(1, ResultSeverity.Error, "Access item " + accessId + " not found.");
			}
			List<string> names = new List<string> { item.AccessName };
			for (AccessGroup group = (AccessGroup)item.AccessGroup; group != null && group.AccessGroupKey > 1; group = (AccessGroup)group.ParentGroup)
			{
				group.LoadByKey();
				names.Insert(0, group.Name);
			}
			path = names;
			return Result.Success;
		}

		/// <summary>True when the access item the path names exists.</summary>
		public bool HasAccess(IList<string> path)
		{
			int parent = 1;
			for (int i = 0; i < path.Count - 1; i++)
			{
				AccessGroupCollection groups = new AccessGroupCollection();
				DBOperativeCollection where = new DBOperativeCollection();
				where.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.Name", ComparisonOperator.Equal, path[i]));
				where.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.ParentGroup", ComparisonOperator.Equal, parent));
				if (!groups.Load(where).IsSuccess || groups.Count == 0)
				{
					return false;
				}
				parent = ((AccessGroup)groups[0]).AccessGroupKey;
			}
			AccessItemCollection items = new AccessItemCollection();
			DBOperativeCollection itemWhere = new DBOperativeCollection();
			itemWhere.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessName", ComparisonOperator.Equal, path[path.Count - 1]));
			itemWhere.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessGroup", ComparisonOperator.Equal, parent));
			return items.Load(itemWhere).IsSuccess && items.Count > 0;
		}
	}
	#endregion
}
