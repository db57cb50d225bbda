// Stand-in for the framework: how a component is cloned with its child collections. A rule names
// a child collection ("this" for the root), the references its clones take from their new parent,
// the rules of its own children and a filter of the items to clone.
using System;
using System.Collections.Generic;

namespace Welririx.Core.Business
{
	/// <summary>
	/// A rule of a deep clone.
	/// </summary>
	public class CloningRule
	{
		/// <summary>The references of each clone that point at the clone of their parent.</summary>
		public readonly List<string> m_oReferenceRepairItems = new List<string>();

		public CloningRule(string propertyName)
		{
			PropertyName = propertyName;
			Children = new List<CloningRule>();
		}

		/// <summary>The child collection the rule clones ("this" for the root).</summary>
		public string PropertyName { get; private set; }

		public List<CloningRule> Children { get; private set; }

		/// <summary>Which items to clone; all when null.</summary>
		public Predicate<IComponent> Filter { get; set; }

		public void AddChildCloningRule(CloningRule rule)
		{
			Children.Add(rule);
		}
	}
}
