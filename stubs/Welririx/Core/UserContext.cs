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
			for (AccessGroup group = (AccessGroup)item.AccessGroup; group != null && group.AccessGroupKey > 1; group = (AccessGroup)group.AccessGroupParent)
			{
				group.LoadByKey();
				names.Insert(0, group.AccessGroupName);
			}
			path = names;
			return Result.Success;
		}

		public string UserName
		{
			get { return m_UserInfo.UserName; }
		}

		/// <summary>Licences are the host's; the stand-in user holds none.</summary>
		public bool HasLicense(string license)
		{
			return false;
		}

		/// <summary>True when the access item the path names exists.</summary>
		public bool HasAccess(IList<string> path)
		{
			Result result = Result.Success;
			return GetAccessId(new List<string>(path).ToArray(), ref result) > 0;
		}

		/// <summary>True when the access item exists.</summary>
		public bool HasAccess(int accessId)
		{
			AccessItem item = new AccessItem { AccessId = accessId };
			return item.LoadByKey().IsSuccess && item.IsLoaded && accessId > 1;
		}

		/// <summary>The key of the access group a path ("CDR/Project/...") names; 0, with a failure, when there is none.</summary>
		public int GetGroupId(string path, ref Result result)
		{
			int group = FindGroup(path.Split('/'), path.Split('/').Length);
			if (group == 0)
			{
				result = new Result(2934001, ResultSeverity.Error, "Access group " + path + " not found.");
			}
			return group;
		}

		/// <summary>The id of the access item a path names (its group's path, then its name), with a success; 0, with a failure
		/// (2934001 when a group of the path is missing, 2934002 when only the item is), when there is none.</summary>
		public int GetAccessId(string path, ref Result result)
		{
			return GetAccessId(path.Split('/'), ref result);
		}

		public int GetAccessId(string[] path, ref Result result)
		{
			int group = FindGroup(path, path.Length - 1);
			AccessItemCollection items = new AccessItemCollection { AccessGroup = group };
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessName", ComparisonOperator.Equal, path[path.Length - 1]));
			where.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessGroup", ComparisonOperator.Equal, group));
			if (group > 0 && items.Load(where).IsSuccess && items.Count > 0)
			{
				result = Result.Success;
				return items[0].AccessId;
			}
			result = group == 0 ? new Result(2934001, ResultSeverity.Error, "Access group of " + string.Join("/", path) + " not found.")
				: new Result(2934002, ResultSeverity.Error, "Access item " + string.Join("/", path) + " not found.");
			return 0;
		}

		/// <summary>The key of the group the first names of a path lead to from the root; 0 if none.</summary>
		private static int FindGroup(string[] path, int count)
		{
			int parent = 1;
			for (int i = 0; i < count; i++)
			{
				AccessGroupCollection groups = new AccessGroupCollection();
				DBOperativeCollection where = new DBOperativeCollection();
				where.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.AccessGroupName", ComparisonOperator.Equal, path[i]));
				where.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.AccessGroupParent", ComparisonOperator.Equal, parent));
				if (!groups.Load(where).IsSuccess || groups.Count == 0)
				{
					return 0;
				}
				parent = groups[0].AccessGroupKey;
			}
			return parent;
		}
	}
	#endregion
}
