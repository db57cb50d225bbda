using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Pop-up listing the application detail types currently in effect. Its result is returned to
	/// the caller through CloseModalView as { namespace, class name, key }.
	/// </summary>
	public class ProjApplicationDetailsPopupApplet :
		Welririx.UI.Web.ChildVisualApplet
	{

		private const string POPUPTITLE = "Application Detail Types";
		private const string m_DETAIL = "ApplicationDetailType";

		private const string DetailTypeGridID = "DetailTypeGrid";
		private const string NavigationBarSelectButtonID = "NavBarSelectButton";

		public ProjApplicationDetailsPopupApplet()
			: base()
		{
		}

		#region Overrides (Applet Context)

		protected override string PageUrl
		{
			get
			{
				return base.PagePath + "/ProjApplicationDetailsPopup.aspx";
			}
		}

		protected bool RestrictResults
		{
			get
			{
				// An unset value reads as false, so a plain InitView(key) call leaves the list
				// unrestricted.
				return this.GetStateValue("RestrictResults") != null && (bool)this.GetStateValue("RestrictResults");
			}
			set
			{
				this.SaveStateValue("RestrictResults", value);
			}
		}

		protected bool StatusCodeAccess
		{
			get
			{
				return this.GetStateValue("StatusCodeAccess") != null && (bool)this.GetStateValue("StatusCodeAccess");
			}
			set
			{
				this.SaveStateValue("StatusCodeAccess", value);
			}
		}

		protected bool SelectBtnDisabled
		{
			get
			{
				return this.GetStateValue("SelectBtnDisabled") != null && (bool)this.GetStateValue("SelectBtnDisabled");
			}
			set
			{
				this.SaveStateValue("SelectBtnDisabled", value);
			}
		}

		protected override Result SetDefaultValues()
		{
			Result res = base.SetDefaultValues();
			if (res.IsSuccess)
			{
				this.CompList.Add("Welririx.CDR.Project.ApplicationDetailType", m_DETAIL);
			}
			return res;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			// All four state values must be cleared here. Otherwise a later opening of the pop-up
			// would inherit the restriction, the status-code mode or the status code from the
			// previous opening.
			this.ClearStateValue("RestrictResults");
			this.ClearStateValue("StatusCodeAccess");
			this.ClearStateValue("ApplStatusCode");
			this.ClearStateValue("SelectBtnDisabled");
		}

		public override Result InitView()
		{
			Result res = Result.Success;

			try
			{
				res = base.OpenModalWindow(this.PageUrl, 625, 296, POPUPTITLE);
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}

			return res;
		}

		public override Result InitView(object key)
		{
			Result res = Result.Success;

			try
			{
				IApplicationDetailType detailType = (IApplicationDetailType)this.CompList.GetByID(m_DETAIL);
				if (detailType != null)
				{
					// The key decides the query in LoadDetailType. Values above 1 limit the list
					// to that application type, and anything else lists every detail type that has
					// a page class. The cast throws if key is not a boxed int, and the exception
					// is shown through OpenErrorBox.
					detailType.ApplicationType.ApplicationTypeKey = (int)key;
				}

				res = base.OpenModalWindow(this.PageUrl, 625, 296, POPUPTITLE);
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}

			return res;
		}

		public Result InitView(object key, bool restrictResults)
		{
			this.RestrictResults = restrictResults;
			return this.InitView(key);
		}

		public Result InitView(object key, string statusCode, bool restrictResults)
		{
			// Status-code mode is only switched on by this overload. Its call chain sets
			// RestrictResults before the pop-up opens.
			this.StatusCodeAccess = true;
			this.SaveStateValue("ApplStatusCode", statusCode);
			return this.InitView(key, restrictResults);
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			res += base.InitialLoad();

			IApplicationDetailType detailType = (IApplicationDetailType)this.CompList.GetByID(m_DETAIL);
			if (detailType != null)
			{
				res += this.LoadDetailType(detailType);
			}

			if (res.IsSuccess)
			{
				// The Select button starts disabled because no row is selected yet. OnRowSelected
				// enables it once there is a selection.
				this.SelectBtnDisabled = true;
				res += this.Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, true));
			}

			return res;
		}

		#endregion

		#region Java-Callable Methods

		public Result OnSelect()
		{
			// Defaults of "", "", 1 are returned when nothing is selected, so the caller always
			// receives three elements.
			object[] args = { "", "", 1 }; //0 is the namespace, 1 is the class name, 2 is key

			GridState userGrid = (GridState)this.GetControlValue(DetailTypeGridID);

			if (userGrid.SelectedRows.Count > 0)
			{
				string valueArg = userGrid.SelectedRows[0].Cells["ApplicationDetailType.ClassName"].Value.ToString();
				if (valueArg.Length > 0)
				{
					// Everything before the last dot is the namespace and the rest is the class
					// name. For example, "A.B.Page" gives "A.B" and "Page". A value that holds no
					// dot makes LastIndexOf return -1, and Substring then throws.
					args[0] = valueArg.Substring(0, valueArg.LastIndexOf("."));
					args[1] = valueArg.Substring(valueArg.LastIndexOf(".") + 1);
				}
				args[2] = userGrid.SelectedKey;
			}

			return this.CloseModalView(args);
		}

		public Result OnGridSelect()
		{
			// Same result shape and splitting as OnSelect.
			object[] args = { "", "", 1 };

			GridState userGrid = (GridState)this.GetControlValue(DetailTypeGridID);

			if (userGrid.SelectedRows.Count > 0)
			{
				string valueArg = userGrid.SelectedRows[0].Cells["ApplicationDetailType.ClassName"].Value.ToString();
				if (valueArg.Length > 0)
				{
					args[0] = valueArg.Substring(0, valueArg.LastIndexOf("."));
					args[1] = valueArg.Substring(valueArg.LastIndexOf(".") + 1);
				}
				args[2] = userGrid.SelectedKey;
			}

			return this.CloseModalView(args);
		}
		#endregion

		private Result LoadDetailType(IApplicationDetailType dtlType)
		{
			Result res = Result.Success;
			SqlBuilder builder = new SqlBuilder(dtlType.UserInfo.UsersDefaultProvider);

			//Make sure the query is initialized - no tables or columns yet
			builder.InitializeQuery();

			DBOperativeCollection operatives = new DBOperativeCollection();

			//gets the details of a specific application type, otherwise all details that have a page class
			if (dtlType.ApplicationType.ApplicationTypeKey > 1)
			{
				operatives.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.ApplicationType", ComparisonOperator.Equal, dtlType.ApplicationType.ApplicationTypeKey));
			}
			else
			{
				operatives.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.ClassName", ComparisonOperator.IsNotNull, "null"));
			}

			//an effective date can exist w/ no expire date

			DBOperativeCollection operativesEffective = new DBOperativeCollection();

			operativesEffective.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.EffectiveDate", ComparisonOperator.IsNull, "null"));
			operativesEffective.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.EffectiveDate", ComparisonOperator.LessThanEqualTo, ServerApplication.GetDateNow()));

			// Each nest is joined to the rest with AND; the null test and the date test inside it
			// are joined with OR, so a row passes when the date is blank or within
			// range. For example, an effective date of null passes, and so does one on or before
			// now.
			operatives.Add(new IDOpNestCollection(operativesEffective, Concatinator.Or, Concatinator.And));

			//and an expire date can exist w/no effective date
			DBOperativeCollection operativesExpire = new DBOperativeCollection();

			operativesExpire.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.ExpireDate", ComparisonOperator.IsNull, "null"));
			// The expire date is compared with today, not with now. A type that expires today is
			// therefore still listed for the whole day.
			operativesExpire.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.ExpireDate", ComparisonOperator.GreaterThanEqualTo, ServerApplication.GetDateToday()));

			operatives.Add(new IDOpNestCollection(operativesExpire, Concatinator.Or, Concatinator.And));

			//add the where section to the q
			if (operatives.Count > 0)
			{
				builder.SetAllWhereOperatives(operatives);
			}

			// Add tables and columns
			builder.AddTableToQuery("CDR.Project", m_DETAIL);
			builder.AddTableToQuery("CDR.Project", "ApplicationDetailType.ApplicationType");
			builder.AddTableToQuery("CDR.Project", "ApplicationDetailType.AddOnConditionFormula");
			builder.AddTableToQuery("CDR.Project", "ApplicationDetailType.AddOnProcessState");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.ApplicationDetailTypeKey");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.Description");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.AddOnConditionFormula.HandlerDisplayName");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.AddOnProcessState.Code");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.IsShownInStartApplication");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.DisplayOrder");
			//window object
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.ClassName");
			builder.AddSelectColumn("CDR.Project", "ApplicationDetailType.AccessItem");

			// Add order bys
			builder.AddOrderBy("CDR.Project", "ApplicationDetailType.Description");

			DataSetPager resultSet = null;

			// Execute query and store result in DataSetPager
			res = builder.ExecuteSql(out resultSet);

			// Filtering needs the first result set. The query is run once to learn each type's
			// access id, and then run again excluding the keys the user may not add.
			if (res.IsSuccess && this.RestrictResults)
			{
				//Gets back detail types based on the access to them - no access, no detail is displayed
				ArrayList detailTypeKeysWithoutAccess = new ArrayList();

				DataTablePager tbl = resultSet.Tables[0];

				foreach (DataRow CurrentRow in tbl.Rows)
				{
					int detailKey = Converter.CastToInt(CurrentRow["PROJAPPLDETAILTYPEKEY"]);

					int accessid = this.CurrentUser.GetProvider().GetInt(CurrentRow["ACCESSID"]);
					// Access ids 0 and 1 count as unset, and a detail type without access set is
					// hidden when results are restricted.
					if (accessid != 0 && accessid != 1) //access not blank and set
					{
						IList<string> accessPath = null;
						if (this.CurrentUser.GetAccessPath(accessid, ref accessPath).IsSuccess) //get access path from accessid
						{
							//change last item to "Add"
							int accessLast = accessPath.Count - 1;
							// The stored access path ends in a leaf that is replaced by "Add". The
							// check is therefore whether the user may add the detail, not whether
							// they may view it. This assumes the path is non-empty.
							accessPath.RemoveAt(accessLast);
							accessPath.Add("Add"); //with more details, add access required on Menu Extension

							bool userHasAccess = true;

							//same as above except with a specific status code appended: Applic.AssignExtensions.GetAccessibleDetailKeys
							//StatusCodeAccess set in Applic.ApplicationEditorDetails to true if logged on as public user - all others are set to false

							//the extra check for public user, is done in the Applic component - no need to do it here as well
							if (this.StatusCodeAccess)
							{
								if (this.GetStateValue("ApplStatusCode") != null)
								{
									string statusCode = this.GetStateValue("ApplStatusCode").ToString();

									//note: the extra "Add" for details access is done already so isn't needed here like it is in the Applic AssignExtensions.GetAccessibleDetailKeys
									userHasAccess = this.CurrentUser.HasAccess(accessPath) && this.CurrentUser.HasAccess(new string[] { "CDR", "Project", "Status Codes", "Application Detail", "Add", "Status", statusCode });
								}
								else
								{
									userHasAccess = false;
								}
							}
							else
							{
								userHasAccess = this.CurrentUser.HasAccess(accessPath);
							}

							if (!userHasAccess)
							{
								detailTypeKeysWithoutAccess.Add(detailKey);
							}
						}
						else
						{
							// A path that cannot be resolved hides the detail type.
							detailTypeKeysWithoutAccess.Add(detailKey);
						}
					}
					else //access is blank - no access set on detail type
					{
						detailTypeKeysWithoutAccess.Add(detailKey);
					}
				}

				if (res.IsSuccess && detailTypeKeysWithoutAccess.Count > 0)
				{
					// The NOT IN filter is appended to the same operatives, so the second query
					// keeps the type and date conditions of the first.
					operatives.Add(new IDOperativeByCommonID("CDR.Project", "ApplicationDetailType.ApplicationDetailTypeKey", ComparisonOperator.NotIn, detailTypeKeysWithoutAccess));
					builder.SetAllWhereOperatives(operatives);

					// Execute query and store result in DataSetPager
					res = builder.ExecuteSql(out resultSet);
				}
			}

			if (res.IsSuccess)
			{
				GridState gridData = (GridState)this.GetControlValue(DetailTypeGridID);

				if (resultSet.Tables.Count > 0)
				{
					DataTablePager tbl = resultSet.Tables[0];
					// The grid's posted state is used when it exists. Otherwise the control itself
					// is filled, as on a first render.
					if (gridData != null)
					{
						// It exists, so populate it
						gridData.AddData(tbl);
					}
					else if (gridData == null)
					{
						Grid grid = (Grid)this.FindControl(DetailTypeGridID);
						if (grid != null)
						{
							grid.AddData(tbl);
						}
					}
				}
			}

			return res;
		}

		public Result OnRowSelected()
		{
			Result res = Result.Success;

			bool selectionEmpty = false;

			GridState grid = (GridState)GetControlValueContaining(DetailTypeGridID);
			if (grid != null)
			{
				// A missing grid state is treated as a non-empty selection, which leaves the
				// button enabled.
				selectionEmpty = grid.SelectedRows.Count <= 0;
			}

			this.SelectBtnDisabled = selectionEmpty;
			res += this.Page.AddCommand(new CmdSetInternalButtonDisabled(ProjApplicationDetailsPopupApplet.NavigationBarSelectButtonID, selectionEmpty));

			return res;
		}

	}
}
