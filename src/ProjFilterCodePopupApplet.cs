/*
 * Drives a modal lookup popup for one kind of code: work types, occupancy types, inspection
 * results or review results. InitView stores the code kind and starting values in applet state. It
 * registers the matching code collection and fills a shared filter group collection with the
 * groups that should limit the codes offered. It then opens the page for that kind. Once the page
 * loads, LoadFilterCode fills the code collection, either through the links of the gathered groups
 * or by a plain code search when no group was gathered. OnSearch, OnClear and OnSelect serve the
 * search boxes and the selection. The row handlers add, change or delete codes straight from the
 * grid.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections;

using Welririx.CDR.ApplicationFramework;
using Welririx.Core;
using Welririx.Database.ApplicationFramework;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Business;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup applet whose state values and two CompList entries carry everything between InitView,
	/// which opens the window, and the later page handlers. The shared entries are the code results
	/// under FilterCodeCollection and the restricting groups under FilterGroupCollection. An empty
	/// group collection means no group restriction applies. Because of this, InitView must run
	/// before InitialLoad, OnSearch or the row handlers can act on the right code kind.
	/// </summary>
	public class ProjFilterCodePopupApplet : ChildVisualApplet
	{
		/// <summary>
		/// CompList ID of the collection that receives the loaded codes. InitView registers a
		/// different collection type under this ID for each code kind.
		/// </summary>
		private const string m_FilterCodeCollection = "FilterCodeCollection";
		/// <summary>
		/// CompList ID of the filter groups that restrict the search. SetDefaultValues registers
		/// it, and InitView, LoadFilterCode and the load paths all read and clear it.
		/// </summary>
		private const string m_FilterGroupCollection = "FilterGroupCollection";

		/// <summary>
		/// Window title passed to OpenModalWindow. It keeps this default only when InitView gets a
		/// code kind that none of its branches handle.
		/// </summary>
		private string popupTitle = "Filter Code";

		public ProjFilterCodePopupApplet()
		{
		}

		#region Properties

		protected override string PageUrl
		{
			get
			{
				// The kind-specific page is appended to the base path. Unknown or any unlisted
				// kind returns the bare base path with no page added. OccupancyType and
				// OccupantLoadType share one page.
				string sPageUrl = base.PagePath;
				if (this.FilterCodeGroupType == CDRFilterCodeGroupType.WorkType)
				{
					sPageUrl += "/ProjFilterWorkTypePopup.aspx";
				}
				else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType || this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupantLoadType)
				{
					sPageUrl += "/ProjFilterOccupancyTypePopup.aspx";
				}
				else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
				{
					sPageUrl += "/ProjFilterInspectionResultPopup.aspx";
				}
				else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
				{
					sPageUrl += "/ProjFilterReviewResultPopup.aspx";
				}
				return sPageUrl;
			}
		}

		/// <summary>
		/// Code kind kept in applet state so that handlers running on later requests branch the
		/// same way as InitView did.
		/// </summary>
		protected CDRFilterCodeGroupType FilterCodeGroupType
		{
			get
			{
				// Nothing stored yet, for example before InitView or after CleanUpStateSettings,
				// reads as Unknown. Every branch in this class then falls through.
				if (this.GetStateValue("FilterCodeGroupType") == null)
				{
					return CDRFilterCodeGroupType.Unknown;
				}

				return (CDRFilterCodeGroupType)this.GetStateValue("FilterCodeGroupType");
			}
			set
			{
				this.SaveStateValue("FilterCodeGroupType", value);
			}
		}

		/// <summary>
		/// Code typed into the search box when the page first loads. It is also the code filter for
		/// the initial search in LoadFilterCode.
		/// </summary>
		protected string InitialCode
		{
			get
			{
				if (this.GetStateValue("InitialCode") == null)
				{
					return "";
				}

				return (string)this.GetStateValue("InitialCode");
			}
			set
			{
				this.SaveStateValue("InitialCode", value);
			}
		}

		/// <summary>
		/// Holds a text identifier that each branch of InitView reads in its own way. The WorkType
		/// and OccupantLoadType branches treat it as an application type ID. The OccupancyType
		/// branch treats it as a work type code.
		/// </summary>
		protected string InitialType
		{
			get
			{
				if (this.GetStateValue("InitialType") == null)
				{
					return "";
				}

				return (string)this.GetStateValue("InitialType");
			}
			set
			{
				this.SaveStateValue("InitialType", value);
			}
		}

		/// <summary>
		/// Integer inspection or review type key. It is filled only when InitView receives an
		/// Int32.
		/// </summary>
		protected int InitialTypeKey
		{
			get
			{
				// The default of 1 does not pass the greater-than-1 test in the InspectionResult
				// and ReviewResult branches, so an unset key skips the group lookup there.
				if (this.GetStateValue("InitialTypeKey") == null)
				{
					return 1;
				}

				return (int)this.GetStateValue("InitialTypeKey");
			}
			set
			{
				this.SaveStateValue("InitialTypeKey", value);
			}
		}

		/// <summary>
		/// Application type ID set only by the three-string InitView overload. The OccupancyType
		/// branch uses it to narrow the work-type groups by application type.
		/// </summary>
		protected string ApplicationType
		{
			get
			{
				if (this.GetStateValue("ApplicationType") == null)
				{
					return "";
				}

				return (string)this.GetStateValue("ApplicationType");
			}
			set
			{
				this.SaveStateValue("ApplicationType", value);
			}
		}

		#endregion

		/// <summary>
		/// Makes sure the filter group collection exists in CompList before InitView looks it up
		/// with GetByID. Without it, every group branch would find null and skip its filtering.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();

			// The entry is added only when missing, so calling this again keeps the existing
			// collection and its contents.
			if (this.CompList.GetByID(m_FilterGroupCollection) == null)
				this.CompList.Add("Welririx.CDR.Project.FilterGroupCollection", m_FilterGroupCollection);

			return result;
		}

		/// <summary>
		/// Entry point for occupancy lookups that also know the application type. The application
		/// type goes into state first, then the call forwards with the work type as the string
		/// initialType, so the OccupancyType branch reads it as a work type code.
		/// </summary>
		public Result InitView(string sApplicationType, string sWorkType, string sOccupancyType)
		{
			this.ApplicationType = sApplicationType;
			return this.InitView(CDRFilterCodeGroupType.OccupancyType, sWorkType, sOccupancyType);
		}

		/// <summary>
		/// Stores the opening values, fills the filter group collection for the chosen kind, then
		/// opens the popup. A group with ShowAllCode set collapses the restriction: the collection
		/// is cleared, and LoadFilterCode then searches all codes. The window opens only if the
		/// result is still successful. A load that merely finds no data counts as success, so the
		/// popup opens without group filtering in that case.
		/// </summary>
		public Result InitView(CDRFilterCodeGroupType type, object initialType, string initialCode)
		{
			Result result = Result.Success;
			// Criteria lists start empty here; only the branches that need them add to them.
			DBOperativeCollection codeInfo = new DBOperativeCollection();

			// Only select filters that contain the specified worktype AND with the appl-type
			DBOperativeCollection appTypeCodeInfo = new DBOperativeCollection();

			// Only select filters that contain the specified worktype AND where showAllCode is "Y"
			DBOperativeCollection showAllCodeInfo = new DBOperativeCollection();

			try
			{
				// The kind is saved first, so PageUrl and the later handlers see it even when a
				// load below fails.
				this.FilterCodeGroupType = type;
				// A string goes to InitialType and an Int32 to InitialTypeKey. Any other value,
				// including null, sets neither and leaves the earlier state or the default in
				// place.
				if (initialType is string)
				{
					this.InitialType = Converter.CastToString(initialType);
				}
				else if (initialType is Int32)
				{
					this.InitialTypeKey = Converter.CastToInt(initialType);
				}
				this.InitialCode = initialCode;

				// WorkType branch: InitialType names an application type. The groups gathered are
				// the work-type groups linked to that application type.
				if (type == CDRFilterCodeGroupType.WorkType)
				{
					this.popupTitle = "Work Types";
					this.CompList.Add("Welririx.CDR.Project.WorkTypeCollection", m_FilterCodeCollection);

					// An empty or blank InitialType skips the lookup, so no group is gathered in
					// this call.
					if ((this.InitialType != null) && (this.InitialType.Trim() != ""))
					{
						IApplicationType applType = (IApplicationType)this.NewComponent("Welririx.CDR.Project.ApplicationType");
						applType.ApplicationType = this.InitialType;
						result = applType.LoadByID();

						if (result.IsSuccess && !result.IsNoDataFound)
						{
							// A fresh collection receives the query result, so the shared
							// collection only gets the groups copied into it below.
							IFilterGroupCollection filterGroupCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection", this.CurrentUser.UserInfo);
							IFilterGroupCollection clearedFilterGroupCollections = (IFilterGroupCollection)this.CompList.GetByID(m_FilterGroupCollection);

							if (clearedFilterGroupCollections != null && filterGroupCollection != null)
							{
								// Emptied before filling so that groups from an earlier opening
								// don't carry over into this one.
								clearedFilterGroupCollections.Clear();

								// Only select filters that contain the specified worktype AND with the appl-type
								appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.WorkType));
								appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplicationTypeLinks.ApplicationType", ComparisonOperator.Equal, applType.ApplicationTypeKey));

								// Criteria are ANDed: group type is WorkType and the group links
								// to this application type's key.
								result = filterGroupCollection.Load(appTypeCodeInfo);

								bool bShowAllCode = false;
								// Groups are copied one by one until the first one with
								// ShowAllCode. Hitting that group stops the copy, and the clear
								// below then drops what was copied. For example, with groups A, B
								// (show-all) and C, A and B are added, the loop stops, and the
								// collection ends up empty.
								foreach (IFilterGroup filterGroup in filterGroupCollection)
								{
									result += clearedFilterGroupCollections.Add(filterGroup);

									if (filterGroup.ShowAllCode)
									{
										bShowAllCode = true;
										break;
									}
								}

								// If at least one filter says show all of the codes, then we should clear our cleared filter group
								// collection.
								if (bShowAllCode)
								{
									result += clearedFilterGroupCollections.Clear();
								}
							}
						}
					}
				}
				else if (type == CDRFilterCodeGroupType.OccupancyType)
				{
					// OccupancyType branch. It first finds the work-type groups that match the
					// work type code in InitialType. It then gathers the occupancy groups tied to
					// those groups through ApplWorkGroup.
					this.popupTitle = "Occupancy Types";
					this.CompList.Add("Welririx.CDR.Project.OccupancyTypeCollection", m_FilterCodeCollection);

					if ((this.InitialType != null) && (this.InitialType.Trim() != ""))
					{
						IWorkType workType = (IWorkType)this.NewComponent("Welririx.CDR.Project.WorkType");
						workType.Code = this.InitialType;
						// The work type is looked up by its code. An unknown code gives
						// NoDataFound, and no groups are gathered.
						result = workType.LoadByKey();

						if (result.IsSuccess && !result.IsNoDataFound)
						{
							IFilterGroupCollection filterGroupCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection", this.CurrentUser.UserInfo);
							IFilterGroupCollection filterAppTypeGroupCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection", this.CurrentUser.UserInfo);
							IFilterGroupCollection clearedFilterGroupCollections = (IFilterGroupCollection)this.CompList.GetByID(m_FilterGroupCollection);

							// Two query targets are needed: one for groups that match the work
							// type, and one for show-all groups. Their keys are merged below.
							if (clearedFilterGroupCollections != null && filterGroupCollection != null && filterAppTypeGroupCollection != null)
							{
								clearedFilterGroupCollections.Clear();
								Result appTypeResult = Result.Success;
								Result checkAllCodeResult = Result.Success;

								ArrayList keys = new ArrayList();
								IApplicationType appType = null;

								// The application type condition is added to both criteria lists
								// only when an ID was stored and it loads. Without one, both
								// queries ignore application type.
								if (this.ApplicationType != "")
								{
									appType = (IApplicationType)this.NewComponent("Welririx.CDR.Project.ApplicationType");
									appType.ApplicationType = this.ApplicationType;
									result = appType.LoadByID();

									if (result.IsSuccess && !result.IsNoDataFound)
									{
										showAllCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplicationTypeLinks.ApplicationType", ComparisonOperator.Equal, appType.ApplicationTypeKey));
										appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplicationTypeLinks.ApplicationType", ComparisonOperator.Equal, appType.ApplicationTypeKey));
									}
								}

								// Only select filters that contain the specified worktype
								appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.WorkType));
								// The first query wants WorkType groups linked to this work type
								// code, plus the application type condition when one was added
								// above.
								appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.WorkTypeLinks.WorkType", ComparisonOperator.Equal, workType.Code));

								// Only select filters that contain the specified worktype AND where showAllCode is "Y"
								showAllCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.WorkType));
								// The second query wants WorkType groups flagged ShowAllCode "Y",
								// plus the application type condition when present. Work type code
								// is not part of it.
								showAllCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ShowAllCode", ComparisonOperator.Equal, "Y"));

								// Both loads run before either result is checked, so a failure in
								// one is seen only through the combined test below.
								appTypeResult = filterGroupCollection.Load(appTypeCodeInfo);
								checkAllCodeResult = filterAppTypeGroupCollection.Load(showAllCodeInfo);

								// If either load fails, nothing else runs. The collection stays as
								// it was left by the Clear above.
								if (appTypeResult.IsSuccess && checkAllCodeResult.IsSuccess)
								{
									// Neither query found a group, so the collection stays empty
									// and LoadFilterCode falls back to a plain code search.
									if (appTypeResult.IsNoDataFound && checkAllCodeResult.IsNoDataFound)
									{
										result += clearedFilterGroupCollections.Clear();
									}
									else
									{
										// Each nested clause is joined with OR, so the reload
										// below matches occupancy groups tied to any of the
										// collected work-type groups.
										codeInfo = new DBOperativeCollection();

										// The keys list stops a group found by both queries from
										// adding a second clause. For example, keys 5 and 7 from
										// the first query and 7 and 9 from the second give three
										// clauses, for 5, 7 and 9.
										foreach (IFilterGroup filterGroup in filterGroupCollection)
										{
											if (!keys.Contains(filterGroup.FilterGroupKey))
											{
												appTypeCodeInfo = new DBOperativeCollection();
												appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.OccupancyType));
												appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplWorkRelationships.ApplWorkGroup", ComparisonOperator.Equal, filterGroup.FilterGroupKey));

												codeInfo.Add(new IDOpNestCollection(appTypeCodeInfo, Concatinator.AND, Concatinator.OR));
												keys.Add(filterGroup.FilterGroupKey);
											}
										}

										// The second pass adds the show-all groups, so their tied
										// occupancy groups are gathered even when they don't match
										// the work type code.
										foreach (IFilterGroup filterGroup in filterAppTypeGroupCollection)
										{
											if (!keys.Contains(filterGroup.FilterGroupKey))
											{
												appTypeCodeInfo = new DBOperativeCollection();
												appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.OccupancyType));
												appTypeCodeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplWorkRelationships.ApplWorkGroup", ComparisonOperator.Equal, filterGroup.FilterGroupKey));

												codeInfo.Add(new IDOpNestCollection(appTypeCodeInfo, Concatinator.AND, Concatinator.OR));
												keys.Add(filterGroup.FilterGroupKey);
											}
										}

										// The same collection object is reused: it is emptied,
										// then filled with the occupancy groups found by the OR
										// criteria.
										filterGroupCollection.Clear();
										// If this load finds nothing, the shared collection stays
										// empty, and the code search runs without group limits.
										result = filterGroupCollection.Load(codeInfo);

										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool bShowAllCode = false;
											// The same stop-at-first show-all rule as the WorkType
											// branch applies, here to occupancy groups.
											foreach (IFilterGroup filterGroup in filterGroupCollection)
											{
												result += clearedFilterGroupCollections.Add(filterGroup);

												if (filterGroup.ShowAllCode)
												{
													bShowAllCode = true;
													break;
												}
											}

											// If at least one filter says show all of the codes, then we should clear our cleared filter group
											// collection.
											if (bShowAllCode)
											{
												result = clearedFilterGroupCollections.Clear();
											}
										}
									}
								}
							}
						}
					}
				}
				else if (type == CDRFilterCodeGroupType.OccupantLoadType)
				{
					this.popupTitle = "Occupancy Types";
					this.CompList.Add("Welririx.CDR.Project.OccupancyTypeCollection", m_FilterCodeCollection);

					// OccupantLoadType branch: InitialType is an application type ID. Occupancy
					// groups are gathered through each work-type group linked to it.
					if ((this.InitialType != null) && (this.InitialType.Trim() != ""))
					{
						IApplicationType applicationType = (IApplicationType)this.NewComponent("Welririx.CDR.Project.ApplicationType");
						applicationType.ApplicationType = this.InitialType;
						result = applicationType.LoadByID();

						if (result.IsSuccess && !result.IsNoDataFound)
						{
							IFilterGroupCollection clearedFilterGroupCollections = (IFilterGroupCollection)this.CompList.GetByID(m_FilterGroupCollection);
							// This collection is created without the user info that the other
							// branches pass to NewComponent.
							IFilterGroupCollection filterGroupCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection");

							if (filterGroupCollection != null)
							{
								// Duplicates within this opening are avoided further down with FindByKey.
								clearedFilterGroupCollections.Clear();
								// The outer collection is emptied before it is filled with the
								// work-type groups linked to the application type.
								filterGroupCollection.Clear();

								// Only select filters that contain the specified worktype AND with the appl-type
								codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.WorkType));
								codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplicationTypeLinks.ApplicationType", ComparisonOperator.Equal, applicationType.ApplicationTypeKey));

								// codeInfo is consumed by this load, so the loop below can clear
								// it and reuse it for each group's own query.
								result = filterGroupCollection.Load(codeInfo);

								bool bShowAllCode = false;

								// One collection is reused for every work-type group and cleared
								// at the start of each pass.
								IFilterGroupCollection localCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection");

								// Each work-type group yields its own query for the occupancy
								// groups tied to it through ApplWorkGroup.
								foreach (IFilterGroup filterGroup in filterGroupCollection)
								{
									if (localCollection != null)
									{
										localCollection.Clear();

										// Resetting the criteria keeps the conditions of earlier
										// passes from ANDing into this group's query.
										codeInfo.Clear();
										codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.OccupancyType));
										codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ApplWorkRelationships.ApplWorkGroup", ComparisonOperator.Equal, filterGroup.FilterGroupKey));

										result = localCollection.Load(codeInfo);

										// A show-all group stops only this inner loop. The outer
										// loop still visits the remaining work-type groups, and
										// the clear at the end then empties everything gathered.
										foreach (IFilterGroup localFilter in localCollection)
										{
											if (localFilter.ShowAllCode)
											{
												bShowAllCode = true;
												break;
											}

											IComponent foundComponent = null;
											// FindByKey by FilterGroupKey skips an occupancy group
											// already added through another work-type group.
											// Without it, a group shared by two work-type groups
											// would be listed twice.
											result += clearedFilterGroupCollections.FindByKey(localFilter.FilterGroupKey, ref foundComponent);
											if (foundComponent == null)
											{
												clearedFilterGroupCollections.Add(localFilter);
											}
										}
									}
								}

								// If at least one filter says show all of the codes, then we should clear our cleared filter group
								// collection.
								if (bShowAllCode)
								{
									result += clearedFilterGroupCollections.Clear();
								}
							}
						}
					}
				}
				else if (type == CDRFilterCodeGroupType.InspectionResult)
				{
					this.popupTitle = "Inspection Results";
					this.CompList.Add("Welririx.CDR.Project.InspectionResultCollection", m_FilterCodeCollection);

					// The inspection type key must be above 1. A key of 1 or less, including the
					// unset default, skips the group lookup.
					if (this.InitialTypeKey > 1)
					{
						IInspectionType inspType = (IInspectionType)this.NewComponent("Welririx.CDR.Project.InspectionType");
						inspType.InspectionTypeKey = this.InitialTypeKey;

						result = inspType.LoadByKey();

						if (result.IsSuccess && !result.IsNoDataFound)
						{
							IFilterGroupCollection filterGroupCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection", this.CurrentUser.UserInfo);
							IFilterGroupCollection clearedFilterGroupCollections = (IFilterGroupCollection)this.CompList.GetByID(m_FilterGroupCollection);

							if (clearedFilterGroupCollections != null && filterGroupCollection != null)
							{
								clearedFilterGroupCollections.Clear();

								// Only select filters that contain the specific inspection type
								codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.InspectionResult));
								// Groups must be InspectionResult groups linked to this inspection
								// type key.
								codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.InspectionTypeLinks.InspectionType", ComparisonOperator.Equal, inspType.InspectionTypeKey));

								result = filterGroupCollection.Load(codeInfo);

								bool bShowAllCode = false;
								// The same rule applies: groups are copied up to the first
								// show-all group, which then clears the collection.
								foreach (IFilterGroup filterGroup in filterGroupCollection)
								{
									result += clearedFilterGroupCollections.Add(filterGroup);

									if (filterGroup.ShowAllCode)
									{
										bShowAllCode = true;
										break;
									}
								}

								// If at least one filter says show all of the codes, then we should clear our cleared filter group
								// collection.
								if (bShowAllCode)
								{
									result += clearedFilterGroupCollections.Clear();
								}
							}
						}
					}
				}
				else if (type == CDRFilterCodeGroupType.ReviewResult)
				{
					this.popupTitle = "Review Results";
					this.CompList.Add("Welririx.CDR.Project.ReviewResultCollection", m_FilterCodeCollection);

					// Same key gate as the inspection branch, applied to the review type key.
					if (this.InitialTypeKey > 1)
					{
						IReviewType reviewType = (IReviewType)this.NewComponent("Welririx.CDR.Project.ReviewType");
						reviewType.ReviewTypeKey = this.InitialTypeKey;

						result = reviewType.LoadByKey();

						if (result.IsSuccess && !result.IsNoDataFound)
						{
							IFilterGroupCollection filterGroupCollection = (IFilterGroupCollection)this.NewComponent("Welririx.CDR.Project.FilterGroupCollection", this.CurrentUser.UserInfo);
							IFilterGroupCollection clearedFilterGroupCollections = (IFilterGroupCollection)this.CompList.GetByID(m_FilterGroupCollection);

							if (clearedFilterGroupCollections != null && filterGroupCollection != null)
							{
								clearedFilterGroupCollections.Clear();

								// Only select filters that contain the specific review type
								codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.ReviewResult));
								// Groups must be ReviewResult groups linked to this review type
								// key.
								codeInfo.Add(new IDOperativeByCommonID("CDR.Project", "FilterGroup.ReviewTypeLinks.ReviewType", ComparisonOperator.Equal, reviewType.ReviewTypeKey));

								result = filterGroupCollection.Load(codeInfo);

								bool bShowAllCode = false;
								foreach (IFilterGroup filterGroup in filterGroupCollection)
								{
									result += clearedFilterGroupCollections.Add(filterGroup);

									if (filterGroup.ShowAllCode)
									{
										bShowAllCode = true;
										break;
									}
								}

								// If at least one filter says show all of the codes, then we should clear our cleared filter group
								// collection.
								if (bShowAllCode)
								{
									result += clearedFilterGroupCollections.Clear();
								}
							}
						}
					}
				}

				// A NoDataFound result is still a success, so the window opens even when a lookup
				// above found nothing.
				if (result.IsSuccess)
				{
					// Width and height are passed as 675 and 586. The page comes from PageUrl,
					// which reads the kind saved at the top of this method.
					result = base.OpenModalWindow(this.PageUrl, 675, 586, popupTitle);
				}
			}
			catch (Exception e)
			{
				// An exception shows an error box. The method then returns whatever result held
				// when the exception was thrown, not a failure built from the exception.
				base.OpenErrorBox(e);
			}

			// A failed load skips OpenModalWindow and comes back here.
			return result;
		}
		
		/// <summary>
		/// Runs when the popup page first loads. It shows the opening code in the search box and
		/// runs the first search from stored state instead of from the controls.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			// A null or blank initial code leaves the ebCode box as the page rendered it.
			if ((this.InitialCode != null) && (this.InitialCode.Trim() != ""))
			{
				EditBox inputCode = (EditBox)FindControl("ebCode");
				if (inputCode != null)
				{
					inputCode.Text = this.InitialCode;
				}
			}

			// Passing true makes LoadFilterCode use InitialCode with no description. The controls
			// have no posted values yet at this point.
			result += LoadFilterCode(true);

			//For Datepicker in Chrome Browser support
			base.Page.ScriptMgr.Includes.Add("CALENDAR");

			return result;
		}

		/// <summary>
		/// Clears all five state keys, so a later opening reads the defaults (Unknown, empty
		/// strings, key 1) instead of this opening's values.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue("InitialCode");
			this.ClearStateValue("InitialType");
			this.ClearStateValue("InitialTypeKey");
			this.ClearStateValue("FilterCodeGroupType");
			this.ClearStateValue("ApplicationType");
		}

		#region Custom Methods

		/// <summary>
		/// Search button handler. The result of the first load decides whether RefreshCodeGrid
		/// runs.
		/// </summary>
		public Result OnSearch()
		{
			Result result = Result.Success;

			// The false flag makes the search read the ebCode and ebDescription controls and the
			// effective-only box.
			result = LoadFilterCode(false);

			if (result.IsSuccess)
			{
				result = RefreshCodeGrid();
			}

			return result;
		}
		
		/// <summary>
		/// Returns the selected grid key to the caller as the first of three values. The other two
		/// are always "" and 1. With no selected row, the window stays open and Success is
		/// returned.
		/// </summary>
		public Result OnSelect()
		{
			Result result = Result.Success;
			// The slots are positional for the caller: only index 0 changes here.
			object[] returnValues = {"", "", 1};

			GridState dgCodeGrid = (GridState)GetControlValue("gFilterCodePopup");
			// A missing grid or a missing selection skips CloseModalView.
			if ((dgCodeGrid != null) && (dgCodeGrid.SelectedKey != null))
			{
				returnValues[0] = dgCodeGrid.SelectedKey;
				result = base.CloseModalView(returnValues);
			}
			return result;
		}

		public Result OnClear()
		{
			Result result = Result.Success;

			// Only the string-valued entries of the posted controls are collected, and their names
			// are gathered before any value is written back.
			IDictionaryEnumerator enumerator = base.VContext.ControlValues.GetEnumerator();
			ArrayList controlList = new ArrayList();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value.GetType() == typeof(string))
				{
					controlList.Add(enumerator.Key.ToString());
				}
			}

			// Only names starting with "eb" are blanked. Each call overwrites result, so only the
			// last call's outcome is kept before the grid refresh adds its own.
			foreach (string controlName in controlList)
			{
				if (controlName.StartsWith("eb"))
				{
					result = SetControlValue(controlName, "");
				}
			}

			// Emptying the result collection makes the refreshed grid show no rows until the next
			// search.
			IComponentCollection resultCodes = (IComponentCollection)this.CompList.GetByID(m_FilterCodeCollection);
			if (resultCodes != null)
			{
				resultCodes.Clear();
			}


			// Refresh(true) redraws the grid from the now empty collection.
			GridState dgCodeGrid = (GridState)base.GetControlValue("gFilterCodePopup");
			if (dgCodeGrid != null)
			{
				result += dgCodeGrid.Refresh(true);
			}

			return result;
		}

		// Core business function
		private Result LoadFilterCode(bool bIsInitialSearch)
		{
			Result result = Result.Success;
			string groupLinkName = "";
			string groupCodeName = "";
			// Picks the two property path segments for the current kind. For example, WorkType
			// gives paths such as WorkTypeGroupLink.WorkType.Code. OccupantLoadType shares the
			// occupancy names. An Unknown kind leaves both names empty.
			if (this.FilterCodeGroupType == CDRFilterCodeGroupType.WorkType)
			{
				groupLinkName = "WorkTypeGroupLink";
				groupCodeName = "WorkType";
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType || this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupantLoadType)
			{
				groupLinkName = "OccupancyTypeGroupLink";
				groupCodeName = "OccupancyType";
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
			{
				groupLinkName = "InspectionResultGroupLink";
				groupCodeName = "InspectionResult";
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
			{
				groupLinkName = "ReviewResultGroupLink";
				groupCodeName = "ReviewResult";
			}

			// Both collections come from CompList. The code collection was registered by InitView,
			// and the group collection by SetDefaultValues.
			IComponentCollection resultCodes = (IComponentCollection)this.CompList.GetByID(m_FilterCodeCollection);
			IFilterGroupCollection clearedFilterGroupCollections = (IFilterGroupCollection)this.CompList.GetByID(m_FilterGroupCollection);
			DBOperativeCollection andFilter = new DBOperativeCollection();

			result = resultCodes.Clear();

			// The search runs only if clearing succeeded and both collections were found.
			if (result.IsSuccess && resultCodes != null && clearedFilterGroupCollections != null)
			{
				string code;
				string description;

				// The initial search uses the stored code and no description. Later searches read
				// the search boxes.
				if (bIsInitialSearch)
				{
					code = this.InitialCode;
					description = "";
				}
				else
				{
					code = Converter.CastToString(this.GetControlValue(GetDecoratedName("ebCode")));
					description = Converter.CastToString(this.GetControlValue(GetDecoratedName("ebDescription")));
				}
				
				if (result.IsSuccess)
				{
					// When groups were gathered, codes are found through the link rows of those
					// groups. Otherwise the code collection is searched directly.
					if (clearedFilterGroupCollections.Count > 0)
					{
						DBOperativeCollection selectedFilterCodeGroups = new DBOperativeCollection();

						// Load for the selectd filter group codes
						IWorkTypeGroupLinkCollection workTypeGroupLinks = (IWorkTypeGroupLinkCollection)this.NewComponent("Welririx.CDR.Project.WorkTypeGroupLinkCollection", this.CurrentUser);
						// All four link collections are created. Only the one matching the current
						// kind is loaded further down.
						IOccupancyTypeGroupLinkCollection occupancyTypeGroupLinks = (IOccupancyTypeGroupLinkCollection)this.NewComponent("Welririx.CDR.Project.OccupancyTypeGroupLinkCollection", this.CurrentUser);
						IInspectionResultGroupLinkCollection inspectionResultGroupLinks = (IInspectionResultGroupLinkCollection)this.NewComponent("Welririx.CDR.Project.InspectionResultGroupLinkCollection", this.CurrentUser);
						IReviewResultGroupLinkCollection reviewResultGroupLinks = (IReviewResultGroupLinkCollection)this.NewComponent("Welririx.CDR.Project.ReviewResultGroupLinkCollection", this.CurrentUser);

						selectedFilterCodeGroups = new DBOperativeCollection();
						// One equality per group name, so the search is limited to codes linked to
						// any of the gathered groups.
						foreach (IFilterGroup filterGroup in clearedFilterGroupCollections)
						{
							selectedFilterCodeGroups.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + ".FilterGroup.Name", ComparisonOperator.Equal, filterGroup.Name));
						}
						// The names are ORed inside one nested clause that is ANDed with the rest.
						// For example, groups A and B with code X give (name = A OR name = B) AND
						// code LIKE X.
						andFilter.Add(new IDOpNestCollection(selectedFilterCodeGroups, Concatinator.OR, Concatinator.AND));

						// Add code or description if entered
						if (code.Trim() != "")
						{
							// Code and description use Like, so the entered text goes to the data
							// layer's pattern match as typed.
							andFilter.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + "." + groupCodeName + ".Code", ComparisonOperator.Like, code));
						}
						if (description.Trim() != "")
						{
							andFilter.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + "." + groupCodeName + ".Description", ComparisonOperator.Like, description));
						}

						// Check effective only
						string name = GetDecoratedName("cbEffectiveOnly");
						// The date conditions apply when the checkbox name resolves to null, or
						// when the box is checked. Its value is cast to bool.
						if (name == null || (bool)GetControlValue(name))
						{
							DBOperativeCollection effective = new DBOperativeCollection();
							// Effective means no effective date, or an effective date on or before
							// today.
							effective.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + "." + groupCodeName + ".EffectiveDate", ComparisonOperator.IsNull, "null"));
							effective.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + "." + groupCodeName + ".EffectiveDate", ComparisonOperator.NotGreaterThanDate, ServerApplication.GetDateToday()));
							andFilter.Add(new IDOpNestCollection(effective, Concatinator.OR, Concatinator.AND));

							DBOperativeCollection expiry = new DBOperativeCollection();
							expiry.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + "." + groupCodeName + ".ExpireDate", ComparisonOperator.IsNull, "null"));
							// The code must also not be expired: no expiry date, or an expiry
							// strictly after today. A code whose expiry is today is left out.
							expiry.Add(new IDOperativeByCommonID("CDR.Project", groupLinkName + "." + groupCodeName + ".ExpireDate", ComparisonOperator.GreaterThanDate, ServerApplication.GetDateToday()));
							andFilter.Add(new IDOpNestCollection(expiry, Concatinator.OR, Concatinator.AND));
						}
						
						// Each link row gives only a code. The full code record is loaded by key
						// and added once.
						if (this.FilterCodeGroupType == CDRFilterCodeGroupType.WorkType)
						{
							result = workTypeGroupLinks.Load(andFilter);
							
							foreach (IWorkTypeGroupLink workTypeGroupLink in workTypeGroupLinks)
							{
								IWorkType resultWorkType = (IWorkType)this.NewComponent("Welririx.CDR.Project.WorkType", this.CurrentUser);

								resultWorkType.Code = workTypeGroupLink.WorkType.Code;
								// result accumulates across rows; each row is added on its own load.
								Result loadResult = resultWorkType.LoadByKey();
								result += loadResult;
								if (loadResult.IsSuccess && !loadResult.IsNoDataFound)
								{
									IComponent foundComponent = null;

									// FindByKey keeps one copy of a code reached through several
									// groups. Without it, a work type in two selected groups would
									// show twice.
									resultCodes.FindByKey(resultWorkType.Code, ref foundComponent);
									if (foundComponent == null)
									{
										resultCodes.Add(resultWorkType);
									}
								}
							}
						}
						else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType || this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupantLoadType)
						{
							// Same path as the work-type branch, used for both occupancy kinds.
							result = occupancyTypeGroupLinks.Load(andFilter);

							foreach (IOccupancyTypeGroupLink occupancyTypeGroupLink in occupancyTypeGroupLinks)
							{
								IOccupancyType resultOccupancyType = (IOccupancyType)this.NewComponent("Welririx.CDR.Project.OccupancyType", this.CurrentUser);

								resultOccupancyType.Code = occupancyTypeGroupLink.OccupancyType.Code;
								Result loadResult = resultOccupancyType.LoadByKey();
								result += loadResult;
								if (loadResult.IsSuccess && !loadResult.IsNoDataFound)
								{
									IComponent foundComponent = null;

									resultCodes.FindByKey(resultOccupancyType.Code, ref foundComponent);
									if (foundComponent == null)
									{
										resultCodes.Add(resultOccupancyType);
									}
								}
							}
						}
						else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
						{
							// Inspection results follow the same load, fetch and dedupe steps.
							result = inspectionResultGroupLinks.Load(andFilter);

							foreach (IInspectionResultGroupLink inspectionResultGroupLink in inspectionResultGroupLinks)
							{
								IInspectionResult resultInspectionResult = (IInspectionResult)this.NewComponent("Welririx.CDR.Project.InspectionResult", this.CurrentUser);

								resultInspectionResult.Code = inspectionResultGroupLink.InspectionResult.Code;
								Result loadResult = resultInspectionResult.LoadByKey();
								result += loadResult;
								if (loadResult.IsSuccess && !loadResult.IsNoDataFound)
								{
									IComponent foundComponent = null;

									resultCodes.FindByKey(resultInspectionResult.Code, ref foundComponent);
									if (foundComponent == null)
									{
										resultCodes.Add(resultInspectionResult);
									}
								}
							}
						}
						else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
						{
							// Review results follow the same load, fetch and dedupe steps.
							result = reviewResultGroupLinks.Load(andFilter);

							foreach (IReviewResultGroupLink reviewResultGroupLink in reviewResultGroupLinks)
							{
								IReviewResult resultReviewResult = (IReviewResult)this.NewComponent("Welririx.CDR.Project.ReviewResult", this.CurrentUser);

								resultReviewResult.Code = reviewResultGroupLink.ReviewResult.Code;
								Result loadResult = resultReviewResult.LoadByKey();
								result += loadResult;
								if (loadResult.IsSuccess && !loadResult.IsNoDataFound)
								{
									IComponent foundComponent = null;

									resultCodes.FindByKey(resultReviewResult.Code, ref foundComponent);
									if (foundComponent == null)
									{
										resultCodes.Add(resultReviewResult);
									}
								}
							}
						}
					}
					else
					{
						// If no matching filter group found, do regular search
						if (code.Trim() != "")
						{
							// No link path here: the conditions go straight on the code record,
							// for example WorkType.Code.
							andFilter.Add(new IDOperativeByCommonID("CDR.Project", groupCodeName + ".Code", ComparisonOperator.Like, code));
						}
						if (description.Trim() != "")
						{
							andFilter.Add(new IDOperativeByCommonID("CDR.Project", groupCodeName + ".Description", ComparisonOperator.Like, description));
						}

						// Check effective only
						string name = GetDecoratedName("cbEffectiveOnly");
						if (name == null || (bool)GetControlValue(name))
						{
							DBOperativeCollection effective = new DBOperativeCollection();
							effective.Add(new IDOperativeByCommonID("CDR.Project", groupCodeName + ".EffectiveDate", ComparisonOperator.IsNull, "null"));
							effective.Add(new IDOperativeByCommonID("CDR.Project", groupCodeName + ".EffectiveDate", ComparisonOperator.NotGreaterThanDate, ServerApplication.GetDateToday()));
							andFilter.Add(new IDOpNestCollection(effective, Concatinator.OR, Concatinator.AND));

							DBOperativeCollection expiry = new DBOperativeCollection();
							expiry.Add(new IDOperativeByCommonID("CDR.Project", groupCodeName + ".ExpireDate", ComparisonOperator.IsNull, "null"));
							expiry.Add(new IDOperativeByCommonID("CDR.Project", groupCodeName + ".ExpireDate", ComparisonOperator.GreaterThanDate, ServerApplication.GetDateToday()));
							andFilter.Add(new IDOpNestCollection(expiry, Concatinator.OR, Concatinator.AND));
						}

						// The plain search loads straight into the result collection. Any codes
						// added earlier were already cleared at the top.
						result = resultCodes.Load(andFilter);
					}
				}
			}
			
			return result;
		}

		// Core business function
		private Result RefreshCodeGrid()
		{
			Result result = Result.Success;

			// The search reads the current search boxes, so row handlers calling this show the
			// codes that match what is typed.
			result = LoadFilterCode(false);

			GridState dgCodeGrid = (GridState)GetControlValue("gFilterCodePopup");
			if (dgCodeGrid != null)
			{
				result += dgCodeGrid.Refresh(true);
			}

			return result;
		}
		
		#endregion Custom Methods

		#region FilterCode

		// Core business function
		public Result OnRowAdd()
		{
			Result result = Result.Success;

			// Adds the grid's new row as a code of the current kind. A failed validation gives an
			// error result. The message was already set by the validator.
			if (this.FilterCodeGroupType == CDRFilterCodeGroupType.WorkType)
			{
				IWorkType newCode = (IWorkType) this.NewComponent("Welririx.CDR.Project.WorkType", this.CurrentUser.UserInfo);
				if (this.ValidateWorkType(newCode))
					result = newCode.Add();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType || this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupantLoadType)
			{
				IOccupancyType newCode = (IOccupancyType) this.NewComponent("Welririx.CDR.Project.OccupancyType", this.CurrentUser.UserInfo);
				if (this.ValidateOccupancyType(newCode))
					result = newCode.Add();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
			{
				IReviewResult newCode = (IReviewResult) this.NewComponent("Welririx.CDR.Project.ReviewResult", this.CurrentUser.UserInfo);
				if (this.ValidateReviewResult(newCode))
					result = newCode.Add();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
			{
				IInspectionResult newCode = (IInspectionResult) this.NewComponent("Welririx.CDR.Project.InspectionResult", this.CurrentUser.UserInfo);
				if (this.ValidateInspectionResult(newCode))
					result = newCode.Add();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}

			// Edits are accepted and the grid refreshed only after a successful add. A failure
			// leaves the pending row in the grid.
			if (result.IsSuccess)
			{
				GridState dgCodeGrid = (GridState)GetControlValue("gFilterCodePopup");
				if (dgCodeGrid != null)
				{
					// The Refresh outcome after AcceptEdits is not kept in result.
					result = dgCodeGrid.AcceptEdits();
					if (result.IsSuccess)
					{
						dgCodeGrid.Refresh(true);
					}
				}
			}

			return result;
		}

		// Core business function
		public Result OnRowChange()
		{
			Result result = Result.Success;

			// Updates the code of the grid's changed row, using the same per-kind validators as
			// OnRowAdd.
			if (this.FilterCodeGroupType == CDRFilterCodeGroupType.WorkType)
			{
				IWorkType updateCode = (IWorkType) this.NewComponent("Welririx.CDR.Project.WorkType", this.CurrentUser.UserInfo);
				if (this.ValidateWorkType(updateCode))
					result = updateCode.Update();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType || this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupantLoadType)
			{
				IOccupancyType updateCode = (IOccupancyType) this.NewComponent("Welririx.CDR.Project.OccupancyType", this.CurrentUser.UserInfo);
				if (this.ValidateOccupancyType(updateCode))
					result = updateCode.Update();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
			{
				IReviewResult updateCode = (IReviewResult) this.NewComponent("Welririx.CDR.Project.ReviewResult", this.CurrentUser.UserInfo);
				if (this.ValidateReviewResult(updateCode))
					result = updateCode.Update();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}
			else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
			{
				IInspectionResult updateCode = (IInspectionResult) this.NewComponent("Welririx.CDR.Project.InspectionResult", this.CurrentUser.UserInfo);
				if (this.ValidateInspectionResult(updateCode))
					result = updateCode.Update();
				else
					result = new Result(1, ResultSeverity.Error, "");
			}

			if (result.IsSuccess)
			{
				GridState dgCodeGrid = (GridState)GetControlValue("gFilterCodePopup");
				if (dgCodeGrid != null)
				{
					// After AcceptEdits, RefreshCodeGrid reloads through the current search, so
					// the list follows the search boxes.
					result = dgCodeGrid.AcceptEdits();
					if (result.IsSuccess)
					{
						result = RefreshCodeGrid();
					}
				}
			}
			return result;
		}

		// Core business function
		public Result OnRowDelete()
		{
			Result result = Result.Success;
			GridState dgCodeGrid = (GridState)GetControlValue("gFilterCodePopup");

			if (dgCodeGrid != null)
			{
				// With no deleted keys, nothing is removed, and the grid is still refreshed below.
				if (dgCodeGrid.DeletedKeys.Count > 0)
				{
					if (this.FilterCodeGroupType == CDRFilterCodeGroupType.WorkType)
					{
						IWorkType workType = (IWorkType) this.NewComponent("Welririx.CDR.Project.WorkType", this.CurrentUser.UserInfo);

						// Only the first deleted key is acted on. Any further deleted keys are not
						// removed by this call.
						workType.Code = dgCodeGrid.DeletedKeys[0].ToString();
						result = workType.LoadByKey();
						// A code not found gives NoDataFound. Delete is skipped, and the refresh
						// still runs because NoDataFound counts as success.
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = workType.Delete();
						}
					}
					else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType || this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupantLoadType)
					{
						IOccupancyType occupancyType = (IOccupancyType) this.NewComponent("Welririx.CDR.Project.OccupancyType", this.CurrentUser.UserInfo);

						occupancyType.Code = dgCodeGrid.DeletedKeys[0].ToString();
						result = occupancyType.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = occupancyType.Delete();
						}
					}
					else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
					{
						IReviewResult reviewResult = (IReviewResult) this.NewComponent("Welririx.CDR.Project.ReviewResult", this.CurrentUser.UserInfo);

						reviewResult.Code = dgCodeGrid.DeletedKeys[0].ToString();
						result = reviewResult.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = reviewResult.Delete();
						}
					}
					else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
					{
						IInspectionResult inspectionResult = (IInspectionResult) this.NewComponent("Welririx.CDR.Project.InspectionResult", this.CurrentUser.UserInfo);

						inspectionResult.Code = dgCodeGrid.DeletedKeys[0].ToString();
						result = inspectionResult.LoadByKey();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = inspectionResult.Delete();
						}
					}
				}
			}

			// Every successful path ends by reloading the search and redrawing the grid.
			if (result.IsSuccess)
			{
				result = RefreshCodeGrid();
			}

			return result;
		}
		#endregion FilterCode

		#region Validation

		/// <summary>
		/// Copies the first added row, or else the first updated row, into oCode. A new row needs a
		/// non-empty code. An updated row must match an existing code. If there is no grid, the
		/// result is false. Both date cells go through ParseDate, so an empty date is left unset and
		/// an unreadable date throws instead of returning false.
		/// </summary>
		private bool ValidateWorkType(IWorkType oCode)
		{
			Result result = Result.Success;
			bool bValid = true;

			// The grid's pending rows are read from the posted control value, not from the result
			// collection.
			GridState grid = (GridState)GetControlValue("gFilterCodePopup");

			if (grid != null)
			{
				if (oCode == null)
				{
					oCode = (IWorkType) this.NewComponent("Welririx.CDR.Project.WorkType", this.CurrentUser.UserInfo);
				}

				// An added row takes precedence. An updated row is only looked at when no row was
				// added.
				if (grid.AddedRows.Count > 0)
				{
					string code = grid.AddedRows[0].Cells["gcCode"].Value.ToString();
					string description = grid.AddedRows[0].Cells["gcDescription"].Value.ToString();
					string effectiveDate = grid.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					string expireDate = grid.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

					if (code.Trim() == "")
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Enter a code.");
					}
					else
					{
						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
				}
				else if (grid.UpdatedRows.Count > 0)
				{
					string code = grid.UpdatedRows[0].Cells["gcCode"].Value.ToString();
					oCode.Code = code;

					// Loading first fills the component with the stored record, so only code,
					// description and the two dates are overwritten from the grid. Other stored
					// fields stay as loaded.
					result = oCode.LoadByKey();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						string description = grid.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
						string effectiveDate = grid.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
						string expireDate = grid.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
					else
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Cannot find updating code.");
					}
				}
			}
			else
			{
				bValid = false;
			}
			return bValid;
		}

		/// <summary>
		/// Follows the same steps as ValidateWorkType, applied to an occupancy type: first added
		/// row, else first updated row. A new row must have a non-empty code. An updated row must
		/// match a stored code. With no grid, the result is false.
		/// </summary>
		private bool ValidateOccupancyType(IOccupancyType oCode)
		{
			Result result = Result.Success;
			bool bValid = true;

			GridState grid = (GridState)GetControlValue("gFilterCodePopup");

			if (grid != null)
			{
				if (oCode == null)
				{
					oCode = (IOccupancyType) this.NewComponent("Welririx.CDR.Project.OccupancyType", this.CurrentUser.UserInfo);
				}

				if (grid.AddedRows.Count > 0)
				{
					string code = grid.AddedRows[0].Cells["gcCode"].Value.ToString();
					string description = grid.AddedRows[0].Cells["gcDescription"].Value.ToString();
					string effectiveDate = grid.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					string expireDate = grid.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

					if (code.Trim() == "")
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Enter a code.");
					}
					else
					{
						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
				}
				else if (grid.UpdatedRows.Count > 0)
				{
					string code = grid.UpdatedRows[0].Cells["gcCode"].Value.ToString();
					oCode.Code = code;

					result = oCode.LoadByKey();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						string description = grid.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
						string effectiveDate = grid.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
						string expireDate = grid.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
					else
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Cannot find updating code.");
					}
				}
			}
			else
			{
				bValid = false;
			}
			return bValid;
		}

		/// <summary>
		/// Same steps as the other validators, for a review result. The added row needs a code, the
		/// updated row must exist, and the dates go through ParseDate.
		/// </summary>
		private bool ValidateReviewResult(IReviewResult oCode)
		{
			Result result = Result.Success;
			bool bValid = true;

			GridState grid = (GridState)GetControlValue("gFilterCodePopup");

			if (grid != null)
			{
				if (oCode == null)
				{
					oCode = (IReviewResult) this.NewComponent("Welririx.CDR.Project.ReviewResult", this.CurrentUser.UserInfo);
				}

				if (grid.AddedRows.Count > 0)
				{
					string code = grid.AddedRows[0].Cells["gcCode"].Value.ToString();
					string description = grid.AddedRows[0].Cells["gcDescription"].Value.ToString();
					string effectiveDate = grid.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					string expireDate = grid.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

					if (code.Trim() == "")
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Enter a code.");
					}
					else
					{
						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
				}
				else if (grid.UpdatedRows.Count > 0)
				{
					string code = grid.UpdatedRows[0].Cells["gcCode"].Value.ToString();
					oCode.Code = code;

					result = oCode.LoadByKey();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						string description = grid.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
						string effectiveDate = grid.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
						string expireDate = grid.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
					else
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Cannot find updating code.");
					}
				}
			}
			else
			{
				bValid = false;
			}
			return bValid;
		}

		/// <summary>
		/// Same steps as the other validators, for an inspection result. Messages go to the grid's
		/// gcCode cell through SetValidationMessage.
		/// </summary>
		private bool ValidateInspectionResult(IInspectionResult oCode)
		{
			Result result = Result.Success;
			bool bValid = true;

			GridState grid = (GridState)GetControlValue("gFilterCodePopup");

			if (grid != null)
			{
				if (oCode == null)
				{
					oCode = (IInspectionResult) this.NewComponent("Welririx.CDR.Project.InspectionResult", this.CurrentUser.UserInfo);
				}

				if (grid.AddedRows.Count > 0)
				{
					string code = grid.AddedRows[0].Cells["gcCode"].Value.ToString();
					string description = grid.AddedRows[0].Cells["gcDescription"].Value.ToString();
					string effectiveDate = grid.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					string expireDate = grid.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

					if (code.Trim() == "")
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Enter a code.");
					}
					else
					{
						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
				}
				else if (grid.UpdatedRows.Count > 0)
				{
					string code = grid.UpdatedRows[0].Cells["gcCode"].Value.ToString();
					oCode.Code = code;

					result = oCode.LoadByKey();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						string description = grid.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
						string effectiveDate = grid.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
						string expireDate = grid.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

						oCode.Code = code;
						oCode.Description = description;
						oCode.EffectiveDate = ParseDate(effectiveDate);
						oCode.ExpireDate = ParseDate(expireDate);
					}
					else
					{
						bValid = false;
						base.SetValidationMessage("grid!gcCode", "Cannot find updating code.");
					}
				}
			}
			else
			{
				bValid = false;
			}
			return bValid;
		}

		/// <summary>
		/// Reads a date cell; an empty cell gives DateTime.MinValue, which stores as no date.
		/// </summary>
		private static DateTime ParseDate(string text)
		{
			// DateTime.Parse reads the text under the current culture. The same cell text can
			// therefore give different dates on servers with a different day and month order.
			return text.Trim() == "" ? DateTime.MinValue : DateTime.Parse(text);
		}

		#endregion Validation
	}
}
