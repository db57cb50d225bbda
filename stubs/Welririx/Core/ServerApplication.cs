// Stand-in for the framework: the server application: the component factory and the clock.
using System;

namespace Welririx.Core
{
	/// <summary>
	/// Creates components by moniker (their full type name) and tells the date.
	/// </summary>
	public static class ServerApplication
	{
		/// <summary>Finds a type by its full name in the loaded assemblies; null if none has it.</summary>
		public static Type FindType(string fullName)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(fullName, false);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>Creates the component a moniker names, for a user (or its UserInfo).</summary>
		public static Business.IComponent NewComponent(string moniker, object context, object user)
		{
			Type type = FindType(moniker);
			if (type == null)
			{
				throw new ResultException(new Result(1, ResultSeverity.Error, "Unknown component " + moniker));
			}
			object component = Activator.CreateInstance(type);
			Business.Component business = component as Business.Component;
			if (business != null)
			{
				business.UserInfo = user is UserContext ? ((UserContext)user).UserInfo : user as UserInfo ?? UserContext.Current.UserInfo;
			}
			return (Business.IComponent)component;
		}

		public static Business.IComponent NewComponent(string moniker)
		{
			return NewComponent(moniker, null, null);
		}

		public static Business.IComponent NewComponent(string moniker, object user)
		{
			return NewComponent(moniker, null, user);
		}

		/// <summary>The enum display texts.</summary>
		public static EnumerationsConfig EnumerationsConfig
		{
			get { return new EnumerationsConfig(); }
		}

		public static DateTime GetDateToday()
		{
			return DateTime.Today;
		}

		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}
	}
}
