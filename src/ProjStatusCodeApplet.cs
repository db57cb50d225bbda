/*
 * Maintains project status codes through an editable grid, keeping each code paired with an
 * access-control item and with copies of that item in virtual access groups. SetDefaultValues
 * stores a status-code collection in CompList under one key, InitialLoad fills it, and the add,
 * update and delete handlers fetch it by that key. Each handler acts on the first changed row and
 * runs its steps inside a transaction on the status code. The access item and the virtual copies
 * are changed inside that transaction, and a failed step rolls back and merges its Result into the
 * one returned. Updates find a code by its access item's name, deletes by its Code.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Util;
using Welririx.CDR.Project;
using Welririx.Core.IO;

namespace Welririx.CDR.Project
{

	public class ProjStatusCodeApplet  : VisualApplet
	{
		#region ------ privates constants

		/// <summary>
		/// Key of the access group that receives new status-code access items; virtual groups whose
		/// SourceGroupKey equals it get copies of those items.
		/// </summary>
		private const int		DUPLICATESTATUSNODEID			= 4805;
		/// <summary>
		/// Key under which the status-code collection is stored in CompList; every handler and
		/// helper fetches the collection with it.
		/// </summary>
		private const string	m_STATUSCODECOL					= "ProjectStatusCode";
		/// <summary>
		/// Monikers passed to NewComponent to create the status-code, access-item and access-group
		/// components and their collections.
		/// </summary>
		private const string	m_Moniker_StatusCode			= "Welririx.CDR.Project.ProjectStatusCode";
		private const string	m_Moniker_StatusCodeCollection	= "Welririx.CDR.Project.ProjectStatusCodeCollection";
		private const string	m_Moniker_AccessItem			= "Welririx.Core.AccessControl.AccessItem";
		private const string	m_Moniker_AccessItemCollection	= "Welririx.Core.AccessControl.AccessItemCollection";
		private const string	m_Moniker_AccessGroup			= "Welririx.Core.AccessControl.AccessGroup";
		private const string	m_Moniker_AccessGroupCollection	= "Welririx.Core.AccessControl.AccessGroupCollection";
		
		#endregion

		#region	Overriden Properties

		protected override string PageUrl
		{
			get { return base.PagePath + "/ProjStatusCode.aspx"; }
		}
		#endregion
		#region	Overriden Methods

		/// <summary>
		/// The collection is registered only when the base defaults succeed and NewComponent
		/// returns an object; otherwise later CompList lookups return null and each handler skips
		/// its work. An exception is shown in an error box, and the Result held so far is returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result	oResult	= Result.Success;
			try 
			{
				oResult	= base.SetDefaultValues();
				if(oResult.IsSuccess) 
				{
					IProjectStatusCodeCollection oStatusCodes = (IProjectStatusCodeCollection)this.NewComponent(m_Moniker_StatusCodeCollection, base.CurrentUser);
					
					if(oStatusCodes != null)
					{
						base.CompList.Add(oStatusCodes,m_STATUSCODECOL);
					}
				}
			}
			catch(Exception oException)
			{
				OpenErrorBox(oException);
			}
			return oResult;
		}

		public override Result InitView()
		{
			return base.SetViewPage(PageUrl);
		}

		/// <summary>
		/// Status codes are loaded only after the base load succeeds, and the load's Result is what
		/// the caller receives.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result	oResult	= base.InitialLoad();

			oResult	= base.InitialLoad();
			if(oResult.IsSuccess)
			{
				oResult	= LoadStatusCodes();
			} 
			return oResult;
		}

		public Result OnCloseStatusCode()
		{
			return CloseView();
		}

		/// <summary>
		/// The component name is ignored, so both overloads run the same single-grid update.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid, string comp)
		{
			return UpdateGridRows(grid);
		}

		/// <summary>
		/// Only the first updated row is read. If no status code has an access name equal to the
		/// row's key, or the new code is empty, nothing changes and Success is returned. An
		/// unparsable date makes DateTime.Parse throw, and the catch shows that in an error box.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid)
		{
			//	first check to see if we have any rows to update
			Result	oResult	= Result.Success;
			try
			{
				if(grid.UpdatedRows.Count > 0)
				{
					IProjectStatusCode		oStatus	= null;
					string					sNewCode;
					string					sDesc;
					string					sEffective;
					string					sExpire;
					string					sOldCode;
					
					// gcKey holds the code as it was before the edit and gcStatus the edited text.
					// Example: renaming OPEN to ACTIVE gives sOldCode "OPEN" and sNewCode
					// "ACTIVE", so the rename branch below runs.
					sOldCode	= grid.UpdatedRows[0].Cells["gcKey"].Value.ToString();
					sNewCode	= grid.UpdatedRows[0].Cells["gcStatus"].Value.ToString();
					sDesc		= grid.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
					sEffective	= grid.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					sExpire		= grid.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();
					if(sNewCode.Length > 0)
					{
						IProjectStatusCodeCollection oStatusCodes = (IProjectStatusCodeCollection)CompList.GetByID(m_STATUSCODECOL);
						
						if(oStatusCodes != null)
						{
							foreach(IProjectStatusCode oCode in oStatusCodes)
							{
								if(oCode.AccessItem.AccessName == sOldCode)
								{
									oStatus	= oCode;
									break;
								}
							}
						}
						if(oStatus != null)
						{
							//	pull out the dates...
							if(sEffective.Length > 0)
							{
								oStatus.EffectiveDate	= DateTime.Parse(sEffective);
							}
							if(sExpire.Length > 0)
							{
								oStatus.ExpireDate	= DateTime.Parse(sExpire);
							}
							// An empty date cell leaves the stored date as it is, but the
							// description is always overwritten, even with an empty string.
							oStatus.Description	= sDesc;
							// If the name is unchanged, only the description and dates are saved.
							// Virtual nodes get bUpdate false, which adds missing copies but
							// renames none.
							if(oStatus.AccessItem.AccessName == sNewCode)
							{
								if(oResult.IsSuccess)
								{
									oResult = oStatus.BeginTransaction("UpdateStatus");
									
									//	if this is successful, we can attempt the update...
									if(oResult.IsSuccess)
									{
										oResult	= oStatus.Update();
										if(oResult.IsSuccess)
										{
											//	Need to propagate changes to virtual items...
											oResult	= UpdateVirtualNodes(oStatus, false);
											if(oResult.IsSuccess) 
											{
												// The commit's Result is merged rather than
												// assigned, so a failed commit still surfaces. The
												// grid refreshes only on this success path.
												oResult	+= oStatus.CommitTransaction("UpdateStatus");
												grid.Refresh(true);
											}
											else
											{
												oResult	+= oStatus.RollBackTransaction("UpdateStatus");
											}
										}
										else
										{
											oResult	+= oStatus.RollBackTransaction("UpdateStatus");
										}
									}
								}
							}
							else
							{
								// In the rename path, Code is set only after the transaction has
								// begun. The status is stored, then its access item is renamed to
								// match, then the virtual copies are renamed.
								oResult	= oStatus.BeginTransaction("UpdateStatus");
								if(oResult.IsSuccess)
								{
									oStatus.Code	= sNewCode;
									oResult	= oStatus.Update();
									if(oResult.IsSuccess)
									{
										//	now that we have the status updated,
										//	we'll need to update the access item it points to...							
										oResult	= UpdateAccessItem(oStatus);
										if(oResult.IsSuccess)
										{
											//	need to propagate to virtual nodes...
											oResult	= UpdateVirtualNodes(oStatus, true);
											if(oResult.IsSuccess) 
											{
												oResult	+= oStatus.CommitTransaction("UpdateStatus");
												grid.Refresh(true);
											}
											else
											{
												oResult	+= oStatus.RollBackTransaction("UpdateStatus");
											}
										}
										else
										{
											oResult	+= oStatus.RollBackTransaction("UpdateStatus");
											// The reload discards the new Code held in memory, so
											// the cached collection and the next grid lookup see
											// the stored code again.
											oStatus.LoadByKey();
										}
									}
									else
									{
										oResult	+= oStatus.RollBackTransaction("UpdateStatus");
										// The rollback undoes the store only: read the code back.
										oStatus.LoadByKey();
									}
								}
								else
								{
									// The transaction could not begin, so Code was never changed
									// and the rollback result is merged into the failure.
									oResult	+= oStatus.RollBackTransaction("UpdateStatus");
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}
			return oResult;
		}

		protected override Result DeleteGridRows(GridState grid)
		{
			return DeleteGridRows(grid, string.Empty);
		}

		/// <summary>
		/// Deletion matches the first deleted key against Code. The steps run in order: remove the
		/// virtual copies, delete the status code, delete its access item, commit, then drop the
		/// code from the cached collection. Unlike the other handlers, an exception is returned as
		/// a Result with code 1 instead of being shown in a box.
		/// </summary>
		protected override Result DeleteGridRows(GridState grid, string comp)
		{
			Result	oResult	= Result.Success;

			try
			{
				IProjectStatusCodeCollection	oStats	= (IProjectStatusCodeCollection)CompList.GetByID(m_STATUSCODECOL);
				if(grid.DeletedKeys.Count > 0 && oStats != null)
				{
					string	sCode	= grid.DeletedKeys[0].ToString();
					if(sCode.Length > 0)
					{
						IProjectStatusCode oToDel	= null;
						//	prepare to delete... since the load is still conditional and this is a conditional delete
						//	we need to find the access item to act upon for deletes...
						foreach(IProjectStatusCode oStat in oStats)
						{
							if(oStat.Code == grid.DeletedKeys[0].ToString())
							{
								oToDel	= oStat;
								break;
							}
						}
						if(oToDel != null)
						{
							oResult	= oToDel.BeginTransaction("DeleteStatus");
							if(oResult.IsSuccess)
							{
								// A fresh access item carrying only the AccessId lets
								// DeleteAccessItem load it by key after the status code row is
								// gone.
								IAccessItem		oItem	= (IAccessItem)NewComponent(m_Moniker_AccessItem);
							
								if(oItem != null)
								{
									oItem.AccessId	= oToDel.AccessItem.AccessId;
									// remove the virtual...
									oResult	= oToDel.RemoveVirtualItems();
									if(oResult.IsSuccess)
									{
										oResult	= oToDel.Delete();
										if(oResult.IsSuccess)
										{
											oResult	= DeleteAccessItem(oItem);
											if(oResult.IsSuccess)
											{
												oResult		+= oToDel.CommitTransaction("DeleteStatus");
												oResult		+= oStats.Remove(oToDel);
												grid.Refresh(true);
											}
											else 
											{
												oResult	+= oToDel.RollBackTransaction("DeleteStatus");
											}
										}
										else 
										{
											oResult	+= oToDel.RollBackTransaction("DeleteStatus");
											// The check runs on the merged Result after rollback.
											// Code 6012 is swapped for the localized CannotDelete
											// error; any other failure is returned as merged.
											if(oResult.Code == 6012)
											{
												oResult	= new Result(StatusCodeAppletError.CANNOTDELETE, ResultSeverity.Error, LoadLocalString("CannotDelete"));
											}
										}
									}
									else 
									{
										oResult	+= oToDel.RollBackTransaction("DeleteStatus");
									}
								}
								else
								{
									oResult	+= oToDel.RollBackTransaction("DeleteStatus");
								}
							}
						}
					}
					// The grid refreshes whenever there was a deleted key and a collection,
					// whatever the outcome.
					grid.Refresh(true);
				}
			}
			catch(Exception e)
			{
				oResult	= new Result(1, ResultSeverity.Error, e.Message, e);
			}
			return oResult;
		}

		protected override Result AddGridRows(GridState grid, string comp)
		{
			return AddGridRows(grid);
		}

		/// <summary>
		/// oReturn, not oResult, is returned. A "Record already exists." failure becomes a
		/// validation message on the status cell and leaves oReturn at Success. Other failures and
		/// the success path copy oResult into oReturn.
		/// </summary>
		protected override Result AddGridRows(GridState grid)
		{
			Result	oResult	= Result.Success;
			Result	oReturn	= Result.Success;
			// The grid's full control key is looked up by suffix and gets "!gcStatus" appended to
			// address the status cell for validation messages. If no key matches, it is an empty
			// string.
			string	sGrid	= GetGridName("gStatusCode");
			string	sCtrl	= sGrid + "!gcStatus";	
			string	sMessage	= "";

			try 
			{
				// check added items
				if(grid.AddedRows.Count > 0)
				{
					string	sNewCode;
					string	sDesc;
					string	sEffective;
					string	sExpire;

					sNewCode	= grid.AddedRows[0].Cells["gcStatus"].Value.ToString();
					sDesc		= grid.AddedRows[0].Cells["gcDescription"].Value.ToString();
					sEffective	= grid.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					sExpire		= grid.AddedRows[0].Cells["gcExpireDate"].Value.ToString();
					// Validation runs before anything is created. A code longer than 10
					// characters, or one equal to an existing code, sets the message and adds
					// nothing.
					if(!ValidateStatusCode(sNewCode, ref sMessage))
					{
						// It's a dupe of already existing status code...
						SetValidationMessage(sCtrl, sMessage);
					}
					else
					{
						// An empty code that passed validation creates nothing, and Success is
						// returned.
						if(sNewCode.Length > 0)
						{
							IProjectStatusCode	oStatus	= (IProjectStatusCode)NewComponent(m_Moniker_StatusCode);
							//	create new status code
							if(oStatus != null)
							{
								//	pull out the dates...
								oStatus.Code			= sNewCode;
								if(sEffective.Length > 0)
								{
									oStatus.EffectiveDate	= DateTime.Parse(sEffective);
								}
								if(sExpire.Length > 0)
								{
									oStatus.ExpireDate	= DateTime.Parse(sExpire);
								}
								oStatus.Description		= sDesc;
								oResult	= oStatus.BeginTransaction("AddStatus");
								//	create related access item
								oResult	= AddAccessItem(oStatus);
								// The access item is added before the status code because
								// AddVirtualItem reads its AccessId. A missing group key
								// (NOGROUPKEY) fails here.
								if(oResult.IsSuccess)
								{
									oResult	= oStatus.Add();
									if(oResult.IsSuccess)
									{
										//	we need to add the virtual nodes
										oResult	= AddVirtualNodes(oStatus);
										if(oResult.IsSuccess) 
										{
											// After commit, the new code joins the cached
											// collection so later duplicate checks in
											// ValidateStatusCode see it without a reload.
											oResult		+= oStatus.CommitTransaction("AddStatus");
											IProjectStatusCodeCollection	oStats		= (IProjectStatusCodeCollection)CompList.GetByID(m_STATUSCODECOL);
											if(oStats != null)
											{
												oResult		+= oStats.Add(oStatus);
												grid.Refresh(true);
											}
											oReturn		= oResult;
										}
										else
										{
											oResult	+= oStatus.RollBackTransaction("AddStatus");
											// A matching error becomes a validation
											// message, and oReturn stays Success.
											if(oResult.Description.IndexOf("Record already exists.") >= 0)
											{
												sMessage	= "Status Code already exists";
												SetValidationMessage(sGrid + "!gcStatus", sMessage);
											}
											else
											{
												oReturn		= oResult;
											}
										}
									}
									else
									{
										oResult	+= oStatus.RollBackTransaction("AddStatus");
										if(oResult.Description.IndexOf("Record already exists.") >= 0)
										{
											sMessage	= "Status Code already exists";
											SetValidationMessage(sGrid + "!gcStatus", sMessage);
										}
										else
										{
											oReturn		= oResult;
										}
									}
								}
								else
								{
									oResult	+= oStatus.RollBackTransaction("AddStatus");
									if(oResult.Description.IndexOf("Record already exists.") >= 0)
									{
										sMessage	= "Status Code already exists";
										SetValidationMessage(sGrid + "!gcStatus", sMessage);
									}
									else
									{
										oReturn		= oResult;
									}
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}
			return oReturn;
		}

		#endregion

		#region  ------ Private Methods ---------

		/// <summary>
		/// Returns false and sets Message when the code is too long or duplicates one in the
		/// collection; Message is untouched when the code is valid. The collection is loaded first
		/// if needed. On an Oracle provider both sides are upper-cased, so "open" matches "OPEN"
		/// there. Elsewhere the culture-based CompareTo is case-sensitive, so they differ.
		/// </summary>
		private bool ValidateStatusCode(string StatusCode, ref string Message)
		{
			bool	bValid	= true;
			string	sVendor	= CurrentUser.GetProvider().PlatformVendor.ToString();

			// Length is checked first, so an 11-character code is rejected without searching for
			// duplicates.
			if(StatusCode.Length > 10)
			{
				bValid		= false;
				Message		= "Status code length exceeds maximum length of 10.";
			}
			else
			{
				IProjectStatusCodeCollection	oStatusCdColl	= (IProjectStatusCodeCollection)CompList.GetByID(m_STATUSCODECOL);
				if(oStatusCdColl != null)
				{
					string	sCompCd	= StatusCode;
					if(sVendor == "Oracle") 
					{
						sCompCd		= StatusCode.ToUpper();
					}
					if(!oStatusCdColl.IsLoaded)
					{
						oStatusCdColl.Load();
					}
					foreach(IProjectStatusCode oStatusCd in oStatusCdColl)
					{
						string	sColl	= oStatusCd.Code;
						if(sVendor == "Oracle")
						{
							sColl	= oStatusCd.Code.ToUpper();
						}
						if(sColl.CompareTo(sCompCd) == 0)
						{
							bValid	= false;
							Message	= "Status Code already exists";
							break;
						}
					}
				}
			}
			return bValid;
		}

		/// <summary>
		/// Returns the first control-value key, in enumeration order, that ends with sName, or an
		/// empty string when none does.
		/// </summary>
		private string GetGridName(string sName)
		{
			string	sRet		= "";
			string	sKey		= "";
            IDictionaryEnumerator oEnumerator = base.VContext.ControlValues.GetEnumerator();

			if(oEnumerator != null)
			{
				while(oEnumerator.MoveNext())
				{
					sKey	= oEnumerator.Key.ToString();
					if(sKey.EndsWith(sName))
					{
						sRet	= sKey;
						break;
					}
				}
			}
			return sRet;
		}

		/// <summary>
		/// If the collection is missing, Success is returned without loading. An exception is shown
		/// in an error box, and Success is still returned.
		/// </summary>
		private Result LoadStatusCodes()
		{
			Result	oResult	= Result.Success;
			try 
			{
				IProjectStatusCodeCollection	oStats	= (IProjectStatusCodeCollection)CompList.GetByID(m_STATUSCODECOL);
				if(oStats != null)
				{
					oResult	= oStats.Load();
				}
			}
			catch(Exception e)
			{
				OpenErrorBox(e);
			}
			return oResult;
		}

		/// <summary>
		/// Returns the key read back for DUPLICATESTATUSNODEID, or 1 when the component cannot be
		/// created or no group row is found. AddAccessItem treats 1 or less as "no group".
		/// </summary>
		private int GetDuplicateGroupNodeId()
		{
			Result			oResult		= Result.Success;
			int				iGroupKey	= 1;
			IAccessGroup	oGroup		= (IAccessGroup)this.NewComponent(m_Moniker_AccessGroup);
			if(oGroup != null)
			{
				oGroup.AccessGroupKey	= DUPLICATESTATUSNODEID;
				oResult		= oGroup.LoadByKey();
				if(oResult.IsSuccess && !oResult.IsNoDataFound)
				{
					iGroupKey	= oGroup.AccessGroupKey;
				}
			}
			return iGroupKey;
		}

		/// <summary>
		/// Loads the item by the AccessId the caller set. If no row is found, the load Result is
		/// returned and nothing is deleted. Otherwise the delete runs in its own transaction named
		/// DeleteStatusAccess.
		/// </summary>
		private Result DeleteAccessItem(IAccessItem oItem)
		{
			Result	oResult	= Result.Success;
			//	find the access item for the status...
			oResult	= oItem.LoadByKey();
			if(oResult.IsSuccess && !oResult.IsNoDataFound)
			{
				//	begin the transaction...
				oResult	= oItem.BeginTransaction("DeleteStatusAccess");
				if(oResult.IsSuccess)
				{
					oResult	= oItem.Delete();
					if(oResult.IsSuccess)
					{
						// The commit Result replaces the delete Result rather than merging with
						// it.
						oResult	= oItem.CommitTransaction("DeleteStatusAccess");
					} 
					else 
					{
						oResult	+= oItem.RollBackTransaction("DeleteStatusAccess");
					}
				}
			}
			return oResult;
		}

		/// <summary>
		/// The access item's name is changed in memory before its transaction begins. It stays
		/// changed even if the update fails.
		/// </summary>
		private	Result UpdateAccessItem(IProjectStatusCode oStatus)
		{
			Result	oResult	= Result.Success;
			//	we'll just update the name now...
			oStatus.AccessItem.AccessName	= oStatus.Code;
			//	begin the transaction...
			oResult	= oStatus.AccessItem.BeginTransaction("UpdateStatusAccess");
			if(oResult.IsSuccess)
			{
				//	update the access item...
				oResult	= oStatus.AccessItem.Update();
				if(oResult.IsSuccess)
				{
					oResult	= oStatus.AccessItem.CommitTransaction("UpdateStatusAccess");
				}
				else
				{
					oResult += oStatus.AccessItem.RollBackTransaction("UpdateStatusAccess");
				}
			}
			return oResult;
		}
		
		/// <summary>
		/// Files the status code's access item under the group from GetDuplicateGroupNodeId, names
		/// it after the code and adds it in its own transaction.
		/// </summary>
		private	Result AddAccessItem(IProjectStatusCode oStatus)
		{
			Result	oResult	= Result.Success;
			int		iGroup	= GetDuplicateGroupNodeId();
			//	set group and group key...
			oStatus.AccessItem.AccessGroup.AccessGroupKey		= iGroup;
			// The default of 1 from GetDuplicateGroupNodeId fails this test, so no access item is
			// added without a real group.
			if(oStatus.AccessItem.AccessGroup.AccessGroupKey > 1) 
			{
				oStatus.AccessItem.AccessName					= oStatus.Code;
				oStatus.AccessItem.GroupPermission				= false;
				oResult	= oStatus.AccessItem.BeginTransaction("AddStatusAccess");
				if(oResult.IsSuccess)
				{
					oResult	= oStatus.AccessItem.Add();
					if(oResult.IsSuccess)
					{
						oResult	= oStatus.AccessItem.CommitTransaction("AddStatusAccess");
					}
					else
					{
						oResult	+= oStatus.AccessItem.RollBackTransaction("AddStatusAccess");
					}
				}
			}
			else
			{
				// The error Result names the access item and carries the NOGROUPKEY code and
				// message.
				oResult	= new Result(oStatus.AccessItem, StatusCodeAppletError.NOGROUPKEY, ResultSeverity.Error, StatusCodeAppletErrorMsg.NOGROUPKEY);
			}
			return oResult;
		}
				
		// we'll use these 3 methods to add, update, and remove virtual items for each status code...
		private	Result AddVirtualItem(IAccessGroup oGroup, IProjectStatusCode oStatus)
		{
			// Creates one copy of the code's access item in oGroup. SourceId links the copy back
			// to the real item's AccessId, which is how UpdateVirtualItem and RemoveVirtualItems
			// find copies. If the component cannot be created, Success is returned.
			Result	oResult	= Result.Success;
			IAccessItem		oAccessItem	= (IAccessItem)this.NewComponent(m_Moniker_AccessItem);
			if(oAccessItem != null)
			{
				oAccessItem.AccessGroup			= oGroup;
				oAccessItem.SourceId			= oStatus.AccessItem.AccessId;
				oAccessItem.AccessName			= oStatus.AccessItem.AccessName;
				oAccessItem.GroupPermission		= false;
				oResult		= oAccessItem.BeginTransaction("AddGroupItem");
				if(oResult.IsSuccess)
				{
					oResult	= oAccessItem.Add();
					if(oResult.IsSuccess)
					{
						oResult	= oAccessItem.CommitTransaction("AddGroupItem");
					}
					else
					{
						oResult	+= oAccessItem.RollBackTransaction("AddGroupItem");
					}
				}
			}
			return oResult;
		}

		/// <summary>
		/// Loads the virtual groups whose SourceGroupKey is DUPLICATESTATUSNODEID and adds one copy
		/// to each, stopping at the first failure. When no group is found, the load Result is
		/// returned as is.
		/// </summary>
		private Result AddVirtualNodes(IProjectStatusCode oStatus)
		{
			// find all the virtual nodes for duplicate status codes...
			Result				oResult		= Result.Success;
			IAccessGroupCollection	oGroups		= (IAccessGroupCollection)this.NewComponent(m_Moniker_AccessGroupCollection);
			if(oGroups != null)
			{
				DBOperativeCollection	dbOps	= new DBOperativeCollection();

				dbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.SourceGroupKey", ComparisonOperator.Equals, DUPLICATESTATUSNODEID));
				dbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.IsVirtual", ComparisonOperator.Equals, "Y"));

				oResult	= oGroups.Load(dbOps);
				if(oResult.IsSuccess && !oResult.IsNoDataFound)
				{
					foreach(IAccessGroup oGroup in oGroups)
					{
						oResult	= AddVirtualItem(oGroup, oStatus);
						if(!oResult.IsSuccess)
						{
							break;
						}
					}
				}
			}
			return oResult;
		}
		
		/// <summary>
		/// Adds a copy for the current code to the group when no item there has that name. On an
		/// update (bUpdate) the status code's copy under the old name takes the new one.
		/// </summary>
		private Result UpdateVirtualItem(IAccessGroup oGroup, IProjectStatusCode oStatus, bool bUpdate)
		{
			Result	oResult	= Result.Success;
			// Every item in the group is loaded. Example: renaming OPEN to ACTIVE with bUpdate
			// true, a copy whose SourceId matches and whose name is "OPEN" is renamed and saved.
			// It now matches "ACTIVE", so bAdd becomes false and the loop stops.
			IAccessItemCollection	oAccItems	= (IAccessItemCollection)this.NewComponent(m_Moniker_AccessItemCollection);

			if(oAccItems != null)
			{
				bool	bAdd	= true;
				DBOperativeCollection	dbOps	= new DBOperativeCollection();
				//	if this was an update, we need to see if there is already an entry for the new code in this group...
				dbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessGroup.AccessGroupKey", ComparisonOperator.Equals, oGroup.AccessGroupKey));

				oResult	= oAccItems.Load(dbOps);
				// A group that holds no items at all gets its copy too.
				if(oResult.IsSuccess)
				{
					//	determine if there is a match...
					foreach(IAccessItem oAccItem in oAccItems)
					{
						if(bUpdate && oAccItem.SourceId == oStatus.AccessItem.AccessId && oAccItem.AccessName != oStatus.Code)
						{
							oAccItem.AccessName	= oStatus.Code;
							oResult	= oAccItem.Update();
						}
						// Any item already carrying the code's name blocks the add, even one
						// copied from a different source.
						if(oAccItem.AccessName == oStatus.Code)
						{
							bAdd	= false;
							break;
						}
					}
					//	there's no entry here for the new code and it needs to be added...
					if(bAdd)
					{
						oResult		= AddVirtualItem(oGroup, oStatus);
					}
				}
			}
			return oResult;
		}

		/// <summary>
		/// Uses the same virtual-group query as AddVirtualNodes and applies UpdateVirtualItem to
		/// each group, stopping at the first failure.
		/// </summary>
		private Result UpdateVirtualNodes(IProjectStatusCode oStatus, bool bUpdate)
		{
			//	we need to look for the virtual nodes
			Result				oResult		= Result.Success;
			IAccessGroupCollection	oGroups		= (IAccessGroupCollection)this.NewComponent(m_Moniker_AccessGroupCollection);
			if(oGroups != null)
			{
				DBOperativeCollection	dbOps	= new DBOperativeCollection();

				dbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.SourceGroupKey", ComparisonOperator.Equals, DUPLICATESTATUSNODEID));
				dbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.IsVirtual", ComparisonOperator.Equals, "Y"));

				oResult	= oGroups.Load(dbOps);
				if(oResult.IsSuccess && !oResult.IsNoDataFound)
				{
					foreach(IAccessGroup oGroup in oGroups)
					{
						oResult	= UpdateVirtualItem(oGroup, oStatus, bUpdate);
						if(!oResult.IsSuccess)
						{
							break;
						}
					}
				}
			}
			return oResult;
		}

		/// <summary>
		/// Deletes every access item whose SourceId is the code's AccessId. Each delete runs in its
		/// own transaction nested inside one transaction on the collection. The first failure stops
		/// the loop and rolls the collection back; otherwise the collection commits. When no items
		/// are found, the load Result is returned.
		/// </summary>
		private Result RemoveVirtualItems(IProjectStatusCode oStatus)
		{
			Result	oResult	= Result.Success;
			IAccessItemCollection	oItems	= (IAccessItemCollection)this.NewComponent(m_Moniker_AccessItemCollection);
			if(oItems != null)
			{
				DBOperativeCollection	dbOps	= new DBOperativeCollection();
			
				dbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.SourceId", ComparisonOperator.Equals, oStatus.AccessItem.AccessId));
			
				oResult	= oItems.Load(dbOps);
				if(oResult.IsSuccess && !oResult.IsNoDataFound)
				{
					bool	bFail	= false;
					oResult	= oItems.BeginTransaction("RemoveGroupItem");
					if(oResult.IsSuccess)
					{
						foreach(IAccessItem	oItem in oItems)
						{
							oResult	= oItem.BeginTransaction("RemoveVirtualItem");
							if(oResult.IsSuccess)
							{
								oResult	= oItem.Delete();
								if(oResult.IsSuccess)
								{
									oResult	+= oItem.CommitTransaction("RemoveVirtualItem");
								} 
								else
								{
									oResult	+= oItem.RollBackTransaction("RemoveVirtualItem");
								}
							}
							// A failed BeginTransaction also counts as a failure here, because
							// oResult then holds that Result.
							if(!oResult.IsSuccess)
							{
								bFail	= true;
								break;
							}
						}
						if(bFail)
						{
							oResult += oItems.RollBackTransaction("RemoveGroupItem");
						}
						else
						{
							oResult	+= oItems.CommitTransaction("RemoveGroupItem");
						}
					}
				}
			}
			return oResult;
		}

		#endregion
	}
}
