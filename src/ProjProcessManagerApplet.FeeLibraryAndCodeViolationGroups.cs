/*
 * Handles applet actions for saving fee groups, choosing fee library entries, and linking
 * inspection or review types to code violation groups. Each handler reads values from page
 * controls, session or applet state, and gets its business components from CompList by stored IDs,
 * creating new ones where it needs to. Writes are wrapped in the component's own transaction and
 * rolled back when the last step's result is a failure or no-data result. The code violation popup
 * openers store the calling control's ID in session under SessionPopupSource, and the matching
 * Closed callbacks read that value and remove it, so each opener must be paired with its callback.
 * The add and update handlers need exactly one changed grid row and the application type key in
 * state "AppTypeKey", and they reload the link collection for that key when they finish.
 */
using System;
using Welririx.Core;
using Welririx.CDR;
using Welririx.CDR.Project;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Project
{
	public partial class ProjProcessManagerApplet : Welririx.CDR.CDRCommonApplet.CDRProcessManagerAppletBase
	{
		#region Fee Schedule
		/// <summary>
		/// Saves the fee group held in CompList under m_FeeGroup and, after a successful commit,
		/// queues tree commands to redraw its node. If the tree has no selection state it returns
		/// Success without doing anything.
		/// </summary>
		public Result UpdateFeeGroup()
		{
			Result r = Result.Success;
			try
			{
				// The action node ID is read before the update because that node is deleted once
				// the commit succeeds.
				TreeSelectionState tSelState = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (tSelState == null)
					return r;
				string nodeid = tSelState.ActionNodeId;

				IFeeGroup grp = (IFeeGroup)this.CompList.GetByID(m_FeeGroup);
				if (grp != null)
				{
					// Commits only when Update succeeds. A failed Update rolls back and shows a
					// message, and the tree is left unchanged.
					grp.BeginTransaction();
					r = grp.Update();
					if (r.IsSuccess)
					{
						grp.CommitTransaction();

						// The delete command is queued before AddFeeGroupTreeCommands is called,
						// so the page gets the removal of the old node ahead of any commands that
						// method adds.
						CmdTreeDeleteNode deleteCmd = new CmdTreeDeleteNode(m_PROCESSMANAGER_TREE_ID, nodeid);
						this.Page.AddCommand(deleteCmd);
						string descrip = "";
						// Builds the node label. For example, Code "FG1" with Description "Permit
						// fees" gives "FG1 - Permit fees", and an empty description gives just
						// "FG1".
						if (grp.Description.Length > 0)
						{
							descrip = grp.Code + " - " + grp.Description;
						}
						else
						{
							descrip = grp.Code;
						}
						AddFeeGroupTreeCommands(descrip, grp.Code);
						// The applet is marked clean only after a committed update.
						this.IsClean = true;
					}
					else
					{
						grp.RollBackTransaction();
						this.OpenMessageBox("Failed to update the fee group");
					}
				}
				// CurrentPage is set to the tree page even when no group was found or the update
				// failed, but not when an exception skipped this line. GetFeeTypeClass reads this
				// same state key.
				this.SaveStateValue("CurrentPage", "ProjFeeScheduleTree.aspx");
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
				return r;
			}
			return r;
		}

		/// <summary>
		/// Get the fee type class from the current page.
		/// </summary>
		private ApplicationFeeType GetFeeTypeClass()
		{
			// Maps the page name in state "CurrentPage" to a fee class. CurrentPage must be set
			// before this is called. Page names that match none of the four, such as the
			// ProjFeeScheduleTree.aspx value set by UpdateFeeGroup, give
			// default(ApplicationFeeType).
			ApplicationFeeType theType = default(ApplicationFeeType);
			string theFile = (string)this.GetStateValue("CurrentPage");
			if (theFile.CompareTo("ProjFeeStandard.aspx") == 0)
			{
				theType = ApplicationFeeType.Standard;
			}
			else if (theFile.CompareTo("ProjFeeAtCost.aspx") == 0)
			{
				theType = ApplicationFeeType.AtCostTimesMaterial;
			}
			else if (theFile.CompareTo("ProjFeeInitialDeposit.aspx") == 0)
			{
				theType = ApplicationFeeType.InitialDeposit;
			}
			else if (theFile.CompareTo("ProjFeeAdditionalDeposit.aspx") == 0)
			{
				theType = ApplicationFeeType.AdditionalDeposit;
			}

			return theType;
		}

		/// <summary>
		/// Opens the fee library popup. It passes the product family as an int, the fee class for
		/// the current page, and the current code and description from the controls whose IDs
		/// contain those names. OnFeeLibraryPopupClosed receives the result.
		/// </summary>
		public Result OnFeeLibraryPopup()
		{
			Result r = Result.Success;
			string code = "";
			string descrip = "";
			ApplicationFeeType type = this.GetFeeTypeClass();
			code = (string)this.GetControlValueContaining("ebFeeCode");
			descrip = (string)this.GetControlValueContaining("ebFeeDescription");
			r = this.CallChildApplet("Welririx.CDR.FeeLibraryPopupApplet", new EventDelegate(this.OnFeeLibraryPopupClosed),
				(int)CDRProductFamily.Project, type, code, descrip);

			return r;
		}

		/// <summary>
		/// Applies the fee library entry chosen in the popup. It acts only when val[0] is a
		/// GridState with a SelectedKey, so a closed popup with no selection changes nothing apart
		/// from the session entry.
		/// </summary>
		public Result OnFeeLibraryPopupClosed(params object[] val)
		{
			Result r = Result.Success;
			Welririx.CDR.IFeeType library = (Welririx.CDR.IFeeType)this.CompList.GetByID(m_FeeTypeLib);
			Welririx.CDR.Project.IFeeType theFee = (Welririx.CDR.Project.IFeeType)this.CompList.GetByID(m_FeeType);

			// The popup source entry is removed before the result is checked, so the entry is
			// cleared whether or not a row was picked.
			if (this.VContext.Session[SessionPopupSource] != null)
			{
				this.VContext.Session.Remove(SessionPopupSource);
			}

			if (val != null)
			{
				if (val.Length > 0)
				{
					if (val[0] is GridState)	//selection(s) made..
					{
						GridState gridstate = val[0] as GridState;
						if ((gridstate != null) && (gridstate.SelectedKey != null))
						{
							// SelectedKey is parsed as an int, so the popup must return a numeric
							// key. This method has no catch for a parse failure.
							library.FeeTypeKey = int.Parse(gridstate.SelectedKey.ToString());
							library.LoadByKey();

							// r accumulates with +=. The description is written only if writing
							// the code succeeded.
							r += this.SetControlValue("ebFeeCode", library.FeeCode);
							if (r.IsSuccess)
							{
								r += this.SetControlValue("ebFeeDescription", library.FeeDescription);
							}

							// The fee is linked to the library entry even if a control update
							// failed. At-cost fees also rerun SwapAtCostSetup and add its result
							// to r.
							theFee.FeeLibraryType = library;
							if (theFee.FeeClass == ApplicationFeeType.AtCostTimesMaterial)
							{
								r += this.SwapAtCostSetup();
							}
						}
					}
				}
			}

			return r;
		}

		#endregion FeeSchedule

		#region Code Violation/Inspection Type

		/// <summary>
		/// Opens the inspection type popup for the current application type. It stores this
		/// control's SourceID in session so that CVInspTypePopupClosed knows which control to fill.
		/// </summary>
		public Result CVInspTypePopup()
		{
			Result r = Result.Success;

			IApplicationType apType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
			if (apType != null)
			{
				int appTypeKey = apType.ApplicationTypeKey;
				/// This is set to remove the session setting after closed.
				this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;
				
				r = this.CallChildApplet("Welririx.CDR.Project.ProjInspectionTypePopupApplet", new EventDelegate(this.CVInspTypePopupClosed), true, appTypeKey);
			}
			else
			{
				this.OpenMessageBox("Unable to load ApplicationType component.");	
			}

			return r;
		}

		/// <summary>
		/// Handles the inspection type popup result in one of two modes. It returns Success in
		/// every case except single selection, which returns the result of SetControlValue. The
		/// session source is read and removed only when info[0] is a GridState.
		/// </summary>
		public Result CVInspTypePopupClosed(params object[] info)
		{
			if (info != null)
			{
				if ((info.Length > 0) && (info[0] is GridState))
				{
					if (this.VContext.Session[SessionPopupSource] != null)
					{
						string popupSrc = (string)this.VContext.Session[SessionPopupSource];
						this.VContext.Session.Remove(SessionPopupSource);

						GridState gridState = info[0] as GridState;
						if (gridState != null)
						{
							// Grid mode: a cell bound to "InspectionType.Code" is written to the
							// source control only when that control's ID ends with "gcInspType". A
							// cell whose bind ends with "TypeKey" sets the inspection type key on
							// the shared component. With several selected rows, the last key read
							// wins.
							if (gridState.SelectedRows.Count > 0)
							{//Grid mode (inspection types)
								IInspectionTypeCodeViolationGroup comp = (IInspectionTypeCodeViolationGroup)CompList.GetByID(m_InspTypeCVGroupId);
								if (comp == null)
								{
									comp = (IInspectionTypeCodeViolationGroup)this.NewComponent("Welririx.CDR.Project.InspectionTypeCodeViolationGroup", this.CurrentUser);
								}

								if (comp != null)
								{
									// The component is cleared first so that values from an
									// earlier selection do not carry over.
									comp.Clear();
									foreach (GridState.GridRow row in gridState.SelectedRows)
									{
										foreach (GridState.GridCell cel in row.Cells)
										{
											if (cel.Column.ID != null)
											{
												if ((cel.Column.Bind.CompareTo("InspectionType.Code") == 0) && popupSrc.EndsWith("gcInspType"))
												{
													this.SetControlValue(popupSrc, cel.Value.ToString());
												}
												else if (cel.Column.Bind.EndsWith("TypeKey"))
												{
													comp.InspectionType.InspectionTypeKey = int.Parse(cel.Value.ToString());
													CompList.Add(comp, m_InspTypeCVGroupId);
												}
											}
										}
									}
								}
								else
								{
									this.OpenMessageBox("Could not load InspectionTypeCodeViolationGroup component.");
								}
							}
							else if (gridState.SelectedKey != null)
							{	//Single Selection mode (inspection types)
								// Single-selection mode writes the selected key, converted to a
								// string, into the control that opened the popup.
								return this.SetControlValue(popupSrc, Converter.CastToString(gridState.SelectedKey));
							}
						}
					}
				}
			}
			return Result.Success;
		}

		/// <summary>
		/// Adds one inspection type to code violation group link from the added grid row. The steps
		/// run in order: copy the dates, set the type code and application type, validate the type,
		/// load the group by code, check for a duplicate, then Add. After a commit or rollback it
		/// reloads the collection.
		/// </summary>
		public Result InspCVGrpAdd()
		{
			Result r = Result.Success;
			IInspectionTypeCodeViolationGroup comp = (IInspectionTypeCodeViolationGroup)CompList.GetByID(m_InspTypeCVGroupId);
			if (comp == null)
			{ 
				comp = (IInspectionTypeCodeViolationGroup)this.NewComponent("Welririx.CDR.Project.InspectionTypeCodeViolationGroup", this.CurrentUser);
			}

			IInspectionTypeCodeViolationGroupCollection comp_all = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_InspTypeCVGroupCollId);
			ICodeViolationGroup comp_cvg = (ICodeViolationGroup)this.NewComponent("Welririx.CDR.Project.CodeViolationGroup", this.CurrentUser);

			if (comp != null && comp_all != null && comp_cvg != null)
			{
				// "AppTypeKey" must hold a boxed int. This read sits outside both try blocks.
				int key = (int)GetStateValue("AppTypeKey");

				try
				{
					GridState grdAdd = (GridState)this.GetControlValueContaining("grInspTypeCVGrps");
					// Exactly one added row is required. Zero or several rows show a message and
					// no transaction is started.
					if (grdAdd != null && grdAdd.AddedRows.Count == 1)
					{
						comp.BeginTransaction();
						try
						{
							foreach (GridState.GridRow grdRow in grdAdd.AddedRows)
							{
								// Each column's Bind path is used as the property name, so the
								// grid's configuration decides which properties the dates land on.
								string reference = grdRow.Cells["gcEffDate"].Column.Bind;
								r = comp.SetProperty(reference, grdRow.Cells["gcEffDate"].Value);

								reference = grdRow.Cells["gcExpDate"].Column.Bind;
								r = comp.SetProperty(reference, grdRow.Cells["gcExpDate"].Value);

								comp.InspectionType.Code = (string)grdRow.Cells["gcInspType"].Value;
								comp.InspectionType.ApplicationType.ApplicationTypeKey = key;

								// theItype refers to comp.InspectionType whenever the created
								// component is non-null. ValidateInspectionType receives it by ref
								// and may replace it.
								IInspectionType theItype = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, this.CurrentUser);
								if (theItype != null)
								{
									theItype = comp.InspectionType;
								}

								r = this.ValidateInspectionType(ref theItype, comp.InspectionType.ApplicationType, false, "");
								// On a no-data result the user is told the type is missing or
								// expired. Otherwise the validated type is assigned back to comp.
								if (r.IsNoDataFound)
								{
									OpenMessageBox("Unable to find " + (string)grdRow.Cells["gcInspType"].Value + " Inspection type in this Application type. Or Inspection Type is expired.");
								}
								else
								{
									comp.InspectionType = theItype;
								}

								// r is overwritten at each step, so the commit check below sees
								// only the last call's result. For example, a missing group leaves
								// Load's no-data result, which rolls back. A duplicate link leaves
								// Load's success result, which commits with no Add.
								if (r.IsSuccess && !r.IsNoDataFound)
								{
									comp_cvg.Code = (string)grdRow.Cells["gcCVGrp"].Value;
									r = comp_cvg.Load();
									if (r.IsSuccess && r.IsNoDataFound)
									{
										OpenMessageBox("Unable to find Code Violation Group " + (string)grdRow.Cells["gcCVGrp"].Value + ".");
									}
									else
									{
										/// Get all components ready for the save
										comp.CodeViolationGroup.Code = (string)grdRow.Cells["gcCVGrp"].Value;
										/// New Record
										int existingLinkKey = doesInspLinkExist(comp.InspectionType.InspectionTypeKey, comp.CodeViolationGroup.Code);
										// doesInspLinkExist returning 0 is treated as "no existing
										// link". Any other value is the key of a record that
										// already links this pair.
										if (existingLinkKey == 0)
										{
											r = comp.Add();
										}
										else
										{
											OpenMessageBox("Unable to add Inspsection Type. The Inspection Type " + (string)grdRow.Cells["gcInspType"].Value + " already exist in Code Violation Group " + (string)grdRow.Cells["gcCVGrp"].Value + ".");
										}
									}
								}
							}

							if (r.IsSuccess && !r.IsNoDataFound)
							{
								comp.CommitTransaction();
							}
							else
							{
								comp.RollBackTransaction();
							}
							/// Display updated data
							comp_all.Clear();
							// The collection is reloaded after either commit or rollback, and the
							// grid is refreshed, so the grid shows the stored rows.
							comp_all.LoadByAppType(key);
							grdAdd.Refresh(true);
						}
						catch (Exception ex)
						{
							// Exceptions thrown after BeginTransaction roll back before the error
							// box is shown.
							comp.RollBackTransaction();
							this.OpenErrorBox(ex);
						}
					}
					else
					{
						this.OpenMessageBox("Unable to find grid or rows to add to grid.");
					}
				}
				catch (Exception e)
				{
					this.OpenErrorBox(e);
				}
				// comp is cleared after both success and failure, so it does not keep this row's
				// values for the next call.
				comp.Clear();
			}
			else
			{
				this.OpenMessageBox("Unable to load all components.");
			}
			return r;
		}

		/// <summary>
		/// Updates one existing link from the updated grid row. It follows the same steps as
		/// InspCVGrpAdd, except that the record is first loaded by its gcKey cell and saved with
		/// Update.
		/// </summary>
		public Result InspCVGrpUpdate()
		{
			Result r = Result.Success;
			IInspectionTypeCodeViolationGroup comp = (IInspectionTypeCodeViolationGroup)CompList.GetByID(m_InspTypeCVGroupId);
			if (comp == null)
			{
				comp = (IInspectionTypeCodeViolationGroup)this.NewComponent("Welririx.CDR.Project.InspectionTypeCodeViolationGroup", this.CurrentUser);
			}

			IInspectionTypeCodeViolationGroupCollection comp_all = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_InspTypeCVGroupCollId);
			ICodeViolationGroup comp_cvg = (ICodeViolationGroup)this.NewComponent("Welririx.CDR.Project.CodeViolationGroup", this.CurrentUser);

			if (comp != null && comp_all != null && comp_cvg != null)
			{
				int key = (int)GetStateValue("AppTypeKey");

				try
				{
					GridState grdUpdate = (GridState)this.GetControlValueContaining("grInspTypeCVGrps");
					if (grdUpdate != null && grdUpdate.UpdatedRows.Count == 1)
					{
						comp.BeginTransaction();
						try
						{
							foreach (GridState.GridRow grdRow in grdUpdate.UpdatedRows)
							{
								// The component is cleared before the key is set, so Load works
								// from the key alone.
								comp.Clear();

								string reference = grdRow.Cells["gcKey"].Column.Bind;
								r = comp.SetProperty(reference, grdRow.Cells["gcKey"].Value);

								// If the key finds no record, the user sees "Record not found."
								// The no-data result then causes the rollback below.
								r = comp.Load();
								if (r.IsSuccess && !r.IsNoDataFound)
								{
									reference = grdRow.Cells["gcEffDate"].Column.Bind;
									r = comp.SetProperty(reference, grdRow.Cells["gcEffDate"].Value);

									reference = grdRow.Cells["gcExpDate"].Column.Bind;
									r = comp.SetProperty(reference, grdRow.Cells["gcExpDate"].Value);

									comp.InspectionType.Code = (string)grdRow.Cells["gcInspType"].Value;
									comp.InspectionType.ApplicationType.ApplicationTypeKey = key;

									IInspectionType theItype = (IInspectionType)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionType", null, this.CurrentUser);
									if (theItype != null)
									{
										theItype = comp.InspectionType;
									}

									r = this.ValidateInspectionType(ref theItype, comp.InspectionType.ApplicationType, false, "");
									if (r.IsNoDataFound)
									{
										OpenMessageBox("Unable to find " + (string)grdRow.Cells["gcInspType"].Value + " Inspection type in this Application type. Or Inspection Type is expired.");
									}
									else
									{
										comp.InspectionType = theItype;
									}

									if (r.IsSuccess && !r.IsNoDataFound)
									{
										comp_cvg.Code = (string)grdRow.Cells["gcCVGrp"].Value;
										r = comp_cvg.Load();
										if (r.IsSuccess && r.IsNoDataFound)
										{
											OpenMessageBox("Unable to find Code Violation Group " + (string)grdRow.Cells["gcCVGrp"].Value + ".");
										}
										else
										{
											/// Get all components ready for the save
											comp.CodeViolationGroup.Code = (string)grdRow.Cells["gcCVGrp"].Value;
											int existingLinkKey = doesInspLinkExist(comp.InspectionType.InspectionTypeKey, comp.CodeViolationGroup.Code);
											// The update is allowed when the pair is unlinked or
											// already linked by this same record. For example,
											// record 12 keeps its pair when the lookup returns 12,
											// but a return of 15 blocks the update. The gcKey cell
											// must hold a boxed int.
											if (existingLinkKey == (int)grdRow.Cells["gcKey"].Value || existingLinkKey == 0)
											{
												r = comp.Update();
											}
											else
											{
												OpenMessageBox("Unable to update Inspsection Type. The Inspection Type " + (string)grdRow.Cells["gcInspType"].Value + " already exist in Code Violation Group " + (string)grdRow.Cells["gcCVGrp"].Value + ".");
											}
										}
									}
								}
								else
								{
									OpenMessageBox("Record not found.");
								}
							}

							if (r.IsSuccess && !r.IsNoDataFound)
							{
								// Unlike the add handlers, r takes the result of the commit or
								// rollback, so the caller gets the transaction outcome rather than
								// the failed step's result.
								r = comp.CommitTransaction();
							}
							else
							{
								r = comp.RollBackTransaction();
							}

							/// Display updated data
							comp_all.Clear();
							comp_all.LoadByAppType(key);
							grdUpdate.Refresh(true);
						}
						catch (Exception ex)
						{
							comp.RollBackTransaction();
							this.OpenErrorBox(ex);
						}
					}
					else
					{
						this.OpenMessageBox("Unable to find grid, or row to add to grid.");
					}
				}
				catch (Exception e)
				{
					this.OpenErrorBox(e);
				}
				comp.Clear();
			}
			else
			{
				this.OpenMessageBox("Unable to load all components.");
			}
			return r;
		}

		/// <summary>
		/// Looks up the link for a type key and group code on a new component and returns its key.
		/// The callers treat 0 as no match.
		/// </summary>
		public int doesInspLinkExist(int typeKey, string cvGroup)
		{
			IInspectionTypeCodeViolationGroup comp = (IInspectionTypeCodeViolationGroup)this.NewComponent("Welririx.CDR.Project.InspectionTypeCodeViolationGroup", this.CurrentUser);

			comp.CodeViolationGroup.Code = cvGroup;
			// The edited child objects are passed back through the property setters before
			// LoadByID reads them.
			comp.CodeViolationGroup = comp.CodeViolationGroup;

			comp.InspectionType.InspectionTypeKey = typeKey;
			comp.InspectionType = comp.InspectionType;

			comp.LoadByID();

			return comp.InspectionTypeCodeViolationGroupKey;
		}

		/// <summary>
		/// Opens the review type popup for the current application type. It stores the calling
		/// control's SourceID in session for CVReviewTypePopupClosed.
		/// </summary>
		public Result CVReviewTypePopup()
		{
			Result r = Result.Success;

			IApplicationType apType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
			if (apType != null)
			{
				int appTypeKey = apType.ApplicationTypeKey;
				/// This is set to remove the session setting after closed.
				this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;
				
				r = this.CallChildApplet("Welririx.CDR.Project.ProjReviewTypePopupApplet", new EventDelegate(this.CVReviewTypePopupClosed), true, appTypeKey);
			}
			else
			{
				this.OpenMessageBox("Unable to load ApplicationType component.");	
			}

			return r;
		}

		/// <summary>
		/// Handles the review type popup result with the same two modes as CVInspTypePopupClosed.
		/// Here the code cell is bound to "ReviewType.Code" and written only to a source control
		/// whose ID ends with "gcReviewType".
		/// </summary>
		public Result CVReviewTypePopupClosed(params object[] info)
		{
			if (info != null)
			{
				if ((info.Length > 0) && (info[0] is GridState))
				{
					if (this.VContext.Session[SessionPopupSource] != null)
					{
						string popupSrc = (string)this.VContext.Session[SessionPopupSource];
						this.VContext.Session.Remove(SessionPopupSource);

						GridState gridState = info[0] as GridState;
						if (gridState != null)
						{
							if (gridState.SelectedRows.Count > 0)
							{//Grid mode (review types)
								IReviewTypeCodeViolationGroup comp = (IReviewTypeCodeViolationGroup)CompList.GetByID(m_ReviewTypeCVGroupId);
								if (comp == null)
								{
									comp = (IReviewTypeCodeViolationGroup)this.NewComponent("Welririx.CDR.Project.ReviewTypeCodeViolationGroup", this.CurrentUser);
								}

								if (comp != null)
								{
									comp.Clear();
									foreach (GridState.GridRow row in gridState.SelectedRows)
									{
										foreach (GridState.GridCell cel in row.Cells)
										{
											if (cel.Column.ID != null)
											{
												if ((cel.Column.Bind.CompareTo("ReviewType.Code") == 0) && popupSrc.EndsWith("gcReviewType"))
												{
													this.SetControlValue(popupSrc, cel.Value.ToString());
												}
												else if (cel.Column.Bind.EndsWith("TypeKey"))
												{
													// Each TypeKey cell overwrites the review type key,
													// so with several rows the last one selected wins.
													comp.ReviewType.ReviewTypeKey = int.Parse(cel.Value.ToString());
													CompList.Add(comp, m_ReviewTypeCVGroupId);
												}
											}
										}
									}
								}
								else
								{
									this.OpenMessageBox("Could not load ReviewTypeCodeViolationGroup component.");
								}
							}
							else if (gridState.SelectedKey != null)
							{	//Single Selection mode (review types)
								return this.SetControlValue(popupSrc, Converter.CastToString(gridState.SelectedKey));
							}
						}
					}
				}
			}
			return Result.Success;
		}

		/// <summary>
		/// Adds one review type to code violation group link from the single added row of the grid
		/// whose ID contains "grReviewTypeCVGrps". It uses doesReviewLinkExist for the duplicate
		/// check.
		/// </summary>
		public Result ReviewCVGrpAdd()
		{
			Result r = Result.Success;
			IReviewTypeCodeViolationGroup comp = (IReviewTypeCodeViolationGroup)CompList.GetByID(m_ReviewTypeCVGroupId);
			if (comp == null)
			{ 
				comp = (IReviewTypeCodeViolationGroup)this.NewComponent("Welririx.CDR.Project.ReviewTypeCodeViolationGroup", this.CurrentUser);
			}

			IReviewTypeCodeViolationGroupCollection comp_all = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_ReviewTypeCVGroupCollId);
			ICodeViolationGroup comp_cvg = (ICodeViolationGroup)this.NewComponent("Welririx.CDR.Project.CodeViolationGroup", this.CurrentUser);

			if (comp != null && comp_all != null && comp_cvg != null)
			{
				int key = (int)GetStateValue("AppTypeKey");

				try
				{
					GridState grdAdd = (GridState)this.GetControlValueContaining("grReviewTypeCVGrps");
					if (grdAdd != null && grdAdd.AddedRows.Count == 1)
					{
						comp.BeginTransaction();
						try
						{
							foreach (GridState.GridRow grdRow in grdAdd.AddedRows)
							{
								string reference = grdRow.Cells["gcEffDate"].Column.Bind;
								r = comp.SetProperty(reference, grdRow.Cells["gcEffDate"].Value);

								reference = grdRow.Cells["gcExpDate"].Column.Bind;
								r = comp.SetProperty(reference, grdRow.Cells["gcExpDate"].Value);

								comp.ReviewType.Code = (string)grdRow.Cells["gcReviewType"].Value;
								comp.ReviewType.ApplicationType.ApplicationTypeKey = key;

								IReviewType theReviewType = (IReviewType)ServerApplication.NewComponent("Welririx.CDR.Project.ReviewType", null, this.CurrentUser);
								if (theReviewType != null)
								{
									theReviewType = comp.ReviewType;
								}

								r = this.ValidateReviewType(ref theReviewType, comp.ReviewType.ApplicationType, false, "");
								// This differs from the inspection handler: the validated type is
								// assigned only when r.IsSuccess, and the no-data message is
								// checked on its own. A success result with no data therefore both
								// assigns the type and shows the message.
								if (r.IsSuccess)
								{
									comp.ReviewType = theReviewType;
								}

								if (r.IsNoDataFound)
								{
									OpenMessageBox("Unable to find " + (string)grdRow.Cells["gcReviewType"].Value + " Review type in this Application type. Or Review Type is expired.");
								}

								if (r.IsSuccess && !r.IsNoDataFound)
								{
									comp_cvg.Code = (string)grdRow.Cells["gcCVGrp"].Value;
									r = comp_cvg.Load();
									if (r.IsSuccess && r.IsNoDataFound)
									{
										OpenMessageBox("Unable to find Code Violation Group " + (string)grdRow.Cells["gcCVGrp"].Value + ".");
									}
									else
									{
										/// Get all components ready for the save
										comp.CodeViolationGroup.Code = (string)grdRow.Cells["gcCVGrp"].Value;
										/// New Record
										int existingLinkKey = doesReviewLinkExist(comp.ReviewType.ReviewTypeKey, comp.CodeViolationGroup.Code);
										if (existingLinkKey == 0)
										{
											r = comp.Add();
										}
										else
										{
											OpenMessageBox("Unable to add Review Type. The Review Type " + (string)grdRow.Cells["gcReviewType"].Value + " already exist in Code Violation Group " + (string)grdRow.Cells["gcCVGrp"].Value + ".");
										}
									}
								}
							}
							// As in InspCVGrpAdd, only the last step's result decides between
							// commit and rollback.
							if (r.IsSuccess && !r.IsNoDataFound)
							{
								comp.CommitTransaction();
							}
							else
							{
								comp.RollBackTransaction();
							}
							/// Display updated data
							comp_all.Clear();
							comp_all.LoadByAppType(key);
							grdAdd.Refresh(true);
						}
						catch (Exception ex)
						{
							comp.RollBackTransaction();
							this.OpenErrorBox(ex);
						}
					}
					else
					{
						this.OpenMessageBox("Unable to find grid or rows to add to grid.");
					}
				}
				catch (Exception e)
				{
					this.OpenErrorBox(e);
				}
				// Clears the component whatever the outcome, matching the inspection handlers.
				comp.Clear();
			}
			else
			{
				this.OpenMessageBox("Unable to load all components.");
			}
			return r;
		}
		#endregion Code Violation/Inspection Type
	}
}
