// Stand-in for the framework: the result sets of a query.
using System.Collections.Generic;
using System.Data;

namespace Welririx.Core.Data.Paging
{
	/// <summary>
	/// One result table; each column carries the property path it shows in ExtendedProperties["Bind"].
	/// </summary>
	public class DataTablePager : DataTable
	{
	}

	/// <summary>
	/// The result tables of a query.
	/// </summary>
	public class DataSetPager
	{
		private readonly List<DataTablePager> m_Tables = new List<DataTablePager>();

		public List<DataTablePager> Tables
		{
			get { return m_Tables; }
		}
	}
}
