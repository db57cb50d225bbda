/*
 * Saves grid edits for three kinds of child checks (open-case, inspection and review) under the
 * process-state status check that is looked up in CompList, and validates condition and fee
 * checks. Each Add method takes the grid's added or updated rows, builds or finds one child
 * component per row, and copies every cell into it through the cell's column binding. It then
 * validates the child and either keeps it only in the parent's in-memory collection, when the
 * parent is not loaded, or writes it in its own transaction, when the parent is loaded. The
 * validators report problems twice: in the returned Result and as grid messages keyed by grid
 * name, "!" and a column id.
 */
using System;
using System.Collections;

using Welririx.Core;

using Welririx.Core.Business;


using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using Welririx.CDR;
using Welririx.CDR.Project;
 
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.Project
{
/// <summary>
/// Project Application Workflow Applet: Class ProjProcessManagerApplet inherits from CDRProcessManagerAppletBase base class.
/// </summary>
	
	public partial class ProjProcessManagerApplet:CDRCommonApplet.CDRProcessManagerAppletBase
	{
		/// <summary>
		/// Produces folder Add CheckType
		/// </summary>
        private Result AddOpenCaseCheckType(bool bAdd)
        {
            // res holds the outcome of the latest step, and every loop stops as soon as it is no
            // longer a success, so the first failing row or cell ends processing.
            Result res = Result.Success;
            Result vrResult = Result.Success;
            // The parent check comes from the shared component list under
            // m_ProjProcessStateStatusCheck. If it or the grid is missing, the method does nothing
            // and returns Success.
            IProcessStateStatusCheck oStatusCheck = (IProcessStateStatusCheck)CompList.GetByID( m_ProjProcessStateStatusCheck ); 
            GridState grid = FindGridState("gOpenCheckTypeStatus");

            if (oStatusCheck != null  && grid != null && res.IsSuccess ) 
			{
			
                try
                {

                    IEnumerator ir;
                    // bAdd chooses which row set is walked, and it also decides further down
                    // whether a row is inserted or updated.
                    if (bAdd)
                    {
                        ir = grid.AddedRows.GetEnumerator();
                    }
                    else
                    {
                        ir = grid.UpdatedRows.GetEnumerator();
                    }

    
                    while (res.IsSuccess && ir.MoveNext())
                    {
                        GridState.GridRow gridRow = (GridState.GridRow)ir.Current;
                        // A fresh component is created for every row; on the update path it may be
                        // replaced by the one found in the parent's collection.
                        IProcessStateCaseStatusCheck ocasecheck = (IProcessStateCaseStatusCheck)ServerApplication.NewComponent( "Welririx.CDR.Project.ProcessStateCaseStatusCheck", null, CurrentUser );


                        if (res.IsSuccess && ocasecheck != null)
                        {
                            if (!bAdd) //update
                            {

                                int iKey = 0;
                                GridState.GridCell cl = gridRow.Cells["gcKey"];
                                // int.Parse throws on a null or non-numeric key cell, and the
                                // catch below turns that into result 30138, ending the loop.
                                iKey = int.Parse(cl.Value.ToString());

                                // A key below 1 leaves the fresh, blank component in place, so the
                                // row's cells are applied to a new object even on the update path.
                                if (iKey >= 1)
                                {
                                    // A loaded parent means the child exists in storage, so it is
                                    // reloaded by key; otherwise the child is searched for in the
                                    // parent's in-memory collection, and if none is found the
                                    // fresh component is kept.
                                    if (oStatusCheck.IsLoaded)
                                    {
                                        ocasecheck.ProcessStateCaseStatusCheckKey = iKey;
										res = ocasecheck.LoadByKey();
                                    }
                                    else
                                    {
                                        IComponent foundComponent = null;
                                        res = grid.FindSelectedComponent(iKey, oStatusCheck.ProcessStateCaseStatusCheck, out foundComponent);
                                        if (foundComponent != null)
                                        {
                                            ocasecheck = (IProcessStateCaseStatusCheck)foundComponent;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The status is taken from the added row being processed.
                                ocasecheck.CaseInfoStatus = (string)gridRow.Cells["gcStatus"].Value;
                            }

                            // Each cell is written to the property named by its column's Bind, in
                            // cell order; the first failing SetProperty stops the copy and skips
                            // validation and saving.
                            IEnumerator gcells = gridRow.Cells.GetEnumerator(); 
                            while (res.IsSuccess && gcells.MoveNext())
                            {
                                res = ocasecheck.SetProperty(((GridState.GridCell)gcells.Current).Column.Bind, ((GridState.GridCell)gcells.Current).Value);
                            }

                            if ( res.IsSuccess)
                            {
								vrResult = ValidateOpenCases( ocasecheck, oStatusCheck, bAdd );
								// vrResult is kept apart from res. A validation failure or NoDataFound
								// skips the save without setting res, so the loop goes on to the
								// next row and this method can still return success.
								if (res.IsSuccess && vrResult.IsSuccess && !vrResult.IsNoDataFound )
								{
									// With an unloaded parent nothing is written to storage. Added
									// rows receive NextProcessStateStatusCheckKey and join the
									// parent's collection, while updated rows were edited on the
									// component taken from that collection, so only the grid edits
									// need accepting.
									if ( !oStatusCheck.IsLoaded ) 
									{
										if ( bAdd ) 
										{
											ocasecheck.ProcessStateCaseStatusCheckKey = NextProcessStateStatusCheckKey;
											res = oStatusCheck.ProcessStateCaseStatusCheck.Add( ocasecheck );
										}
										grid.AcceptEdits();
										grid.Refresh( true );
									}
									else
									{
										// The child is pointed at the parent's key before it is
										// written, so the stored row belongs to this status check.
										ocasecheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oStatusCheck.ProcessStateStatusCheckKey;
									
										if (bAdd) 
										{
											// Each row gets its own transaction, so rows committed
											// before a later failure or exception stay saved.
											res = ocasecheck.BeginTransaction();
											if ( res.IsSuccess ) 
											{
												res = ocasecheck.Add();
												if (res.IsSuccess) 
												{
													res = ocasecheck.CommitTransaction();
													if ( res.IsSuccess ) 
													{
														// The child joins the parent's in-memory collection
														// only after its commit succeeds, and only then are
														// the grid edits accepted.
														res = oStatusCheck.ProcessStateCaseStatusCheck.Add( ocasecheck );
														grid.AcceptEdits();
														grid.Refresh( true );
													}
												}
												else
												{
													// The rollback result is combined into the Add
													// failure with +=, so both outcomes reach the
													// caller.
													res += ocasecheck.RollBackTransaction();
												}
											}
										} 
										else 
										{	
											res = ocasecheck.BeginTransaction();
											if ( res.IsSuccess ) 
											{
												res = ocasecheck.Update();
												if (res.IsSuccess) 
												{
													res = ocasecheck.CommitTransaction();
													if ( res.IsSuccess ) 
													{
														// After a committed update the parent is reloaded by
														// key instead of having the child added to its
														// collection, as the add path does.
														res = oStatusCheck.LoadByKey();
														grid.AcceptEdits();
														grid.Refresh( true );
													}
												}
												else
												{
													res += ocasecheck.RollBackTransaction();
												}
											}
										}
									}
								}
							}
						}
					}
				}
				catch(Exception e)
				{
					// Any exception raised while walking the rows becomes a Severe result with
					// code 30138 and replaces whatever res held.
					res = new Result( 30138L, ResultSeverity.Severe,"Exception adding grid data" , e);
				}
			}
			return res;
		}


		/// <summary>
		/// Produces folder Add CheckType
		/// </summary>
        private Result AddInspectionCheckType(bool bAdd)
        {
            Result res = Result.Success;
            Result vrResult = Result.Success;
            // Works like the open-case method above, but with inspection checks, the
            // "gCheckTypeInspection" grid and the parent's ProcessStateInspStatusChecks
            // collection.
            IProcessStateStatusCheck oStatusCheck = (IProcessStateStatusCheck)CompList.GetByID( m_ProjProcessStateStatusCheck ); 
            GridState grid = FindGridState("gCheckTypeInspection");

            if (oStatusCheck != null  && grid != null && res.IsSuccess ) 
			{
			
                try
                {

                    IEnumerator ir;
                    if (bAdd)
                    {
                        ir = grid.AddedRows.GetEnumerator();
                    }
                    else
                    {
                        ir = grid.UpdatedRows.GetEnumerator();
                    }
    
                    while (res.IsSuccess && ir.MoveNext())
                    {
                        GridState.GridRow gridRow = (GridState.GridRow)ir.Current;
                        IProcessStateInspectionStatusCheck oInspCheck = (IProcessStateInspectionStatusCheck)ServerApplication.NewComponent( "Welririx.CDR.Project.ProcessStateInspectionStatusCheck", null, CurrentUser );

                        if (res.IsSuccess && oInspCheck != null)
                        {
                            if (!bAdd) //update
                            {

                                int iKey = 0;
                                GridState.GridCell cl = gridRow.Cells["gcKey"];
                                // As in the open-case method, a key cell that is null or not a
                                // number throws and is turned into result 30138 by the catch.
                                iKey = int.Parse(cl.Value.ToString());

                                if (iKey >= 1)
                                {
                                    if (oStatusCheck.IsLoaded)
                                    {
                                        oInspCheck.ProcessStateInspectionStatusCheckKey = iKey;
										res = oInspCheck.LoadByKey();
                                    }
                                    else
                                    {
                                        IComponent foundComponent = null;
                                        // Unloaded parent: the row is matched by key against the
                                        // parent's in-memory inspection collection.
                                        res = grid.FindSelectedComponent(iKey, oStatusCheck.ProcessStateInspStatusChecks, out foundComponent);
                                        if (foundComponent != null)
                                        {
                                            oInspCheck = (IProcessStateInspectionStatusCheck)foundComponent;
                                        }
                                    }
                                }
                            }
                        

                            IEnumerator gcells = gridRow.Cells.GetEnumerator(); 
                            while (res.IsSuccess && gcells.MoveNext())
                            {
                                res = oInspCheck.SetProperty(((GridState.GridCell)gcells.Current).Column.Bind, ((GridState.GridCell)gcells.Current).Value);
                            }


                            if ( res.IsSuccess )
                            {
                                // CompareTo(" ") matches only a single space. For example, "" or "
                                // " clears the type and sets key 1, while "  " (two spaces) or
                                // "FIN" counts as a code and gets the parent process state's
                                // application type.
                                if ( oInspCheck.InspectionType.Code.Length > 0 && oInspCheck.InspectionType.Code.CompareTo(" ") != 0)
								{
									oInspCheck.InspectionType.ApplicationType =  oStatusCheck.ProcessState.ApplicationType;
								}
								else
								{
									oInspCheck.InspectionType.Clear();
									oInspCheck.InspectionType.InspectionTypeKey  = 1;
								}
							
								// Unlike the open-case method, there is no status copy from the
								// added row here; the inspection type is normalised before
								// validation instead.
								vrResult = ValidateInspections( oInspCheck, oStatusCheck, bAdd );
								if (res.IsSuccess && vrResult.IsSuccess && !vrResult.IsNoDataFound )
								{
									if ( !oStatusCheck.IsLoaded ) 
									{
										if ( bAdd ) 
										{
											// New inspection rows under an unloaded parent take
											// their key from NextProcessStateStatusCheckKey, the
											// same source the open-case and review rows use.
											oInspCheck.ProcessStateInspectionStatusCheckKey = NextProcessStateStatusCheckKey;
											res = oStatusCheck.ProcessStateInspStatusChecks.Add( oInspCheck );
										}
										grid.AcceptEdits();
										grid.Refresh( true );
									}
									else
									{
										oInspCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oStatusCheck.ProcessStateStatusCheckKey;
									
										if (bAdd) 
										{
											res = oInspCheck.BeginTransaction();
											if ( res.IsSuccess ) 
											{
												res = oInspCheck.Add();
												if (res.IsSuccess) 
												{
													res = oInspCheck.CommitTransaction();
													if ( res.IsSuccess ) 
													{
														res = oStatusCheck.ProcessStateInspStatusChecks.Add( oInspCheck );
														grid.AcceptEdits();
														grid.Refresh( true );
													}
												}
												else
												{
													res += oInspCheck.RollBackTransaction();
												}
											}
										} 
										else 
										{	
											res = oInspCheck.BeginTransaction();
											if ( res.IsSuccess ) 
											{
												res = oInspCheck.Update();
												if (res.IsSuccess) 
												{
													res = oInspCheck.CommitTransaction();
													if ( res.IsSuccess ) 
													{
														// The parent is reloaded after a committed update so
														// that its data reflects the stored row.
														res = oStatusCheck.LoadByKey();
														grid.AcceptEdits();
														grid.Refresh( true );
													}
												}
												else
												{
													res += oInspCheck.RollBackTransaction();
												}
											}
										}
									}
								}
							}
						}
					}
				}
				catch(Exception e)
				{
					// This message appends the exception text, which the open-case method does not
					// do.
					res = new Result( 30138L, ResultSeverity.Severe,"Exception adding grid data" + e.Message, e);
				}
			}
			return res;
		}

		/// <summary>
		/// Produces folder Add CheckType
		/// </summary>
        private Result AddReviewCheckType(bool bAdd)
        {
            Result res = Result.Success;
            Result vrResult = Result.Success;
            IProcessStateStatusCheck oStatusCheck = (IProcessStateStatusCheck)CompList.GetByID( m_ProjProcessStateStatusCheck ); 
            // Works like the inspection method above, but with review checks, the
            // "gCheckTypeReview" grid and the ProcessStateReviewStatusChecks collection.
            GridState grid = FindGridState("gCheckTypeReview");

            if (oStatusCheck != null  && grid != null && res.IsSuccess ) 
			{
			
                try
                {

                    IEnumerator ir;
                    if (bAdd)
                    {
                        ir = grid.AddedRows.GetEnumerator();
                    }
                    else
                    {
                        ir = grid.UpdatedRows.GetEnumerator();
                    }
    
                    while (res.IsSuccess && ir.MoveNext())
                    {
                        GridState.GridRow gridRow = (GridState.GridRow)ir.Current;
                        IProcessStateReviewStatusCheck oReviewCheck = (IProcessStateReviewStatusCheck)ServerApplication.NewComponent( "Welririx.CDR.Project.ProcessStateReviewStatusCheck", null, CurrentUser );


                        if (res.IsSuccess && oReviewCheck != null)
                        {
                            if (!bAdd) //update
                            {

                                int iKey = 0;
                                GridState.GridCell cl = gridRow.Cells["gcKey"];
                                // As in the other methods, a key cell that is null or not a number
                                // throws and is turned into result 30138 by the catch.
                                iKey = int.Parse(cl.Value.ToString());

                                if (iKey >= 1)
                                {
                                    if (oStatusCheck.IsLoaded)
                                    {
                                        oReviewCheck.ProcessStateReviewStatusCheckKey = iKey;
										res = oReviewCheck.LoadByKey();
                                    }
                                    else
                                    {
                                        IComponent foundComponent = null;
                                        // Unloaded parent: the row is matched by key against the
                                        // parent's in-memory review collection.
                                        res = grid.FindSelectedComponent(iKey, oStatusCheck.ProcessStateReviewStatusChecks, out foundComponent);
                                        if (foundComponent != null)
                                        {
                                            oReviewCheck = (IProcessStateReviewStatusCheck)foundComponent;
                                        }
                                    }
                                }
                            }
                        

                            IEnumerator gcells = gridRow.Cells.GetEnumerator(); 
                            while (res.IsSuccess && gcells.MoveNext())
                            {
                                res = oReviewCheck.SetProperty(((GridState.GridCell)gcells.Current).Column.Bind, ((GridState.GridCell)gcells.Current).Value);
                            }


                            if ( res.IsSuccess )
                            {
                                // The same blank test as for inspections applies: an empty code or
                                // a single space resets the review type to key 1, and any other
                                // code takes the parent's application type.
                                if ( oReviewCheck.ReviewType.Code.Length > 0 && oReviewCheck.ReviewType.Code.CompareTo(" ") != 0)
								{
									oReviewCheck.ReviewType.ApplicationType =  oStatusCheck.ProcessState.ApplicationType;
								}
								else
								{
									oReviewCheck.ReviewType.Clear();
									oReviewCheck.ReviewType.ReviewTypeKey  = 1;
								}
							
								// The review is validated only after its type has been normalised,
								// so the validator sees either a typed code or key 1.
								vrResult = ValidateReviews( oReviewCheck, oStatusCheck, bAdd );
								if (res.IsSuccess && vrResult.IsSuccess && !vrResult.IsNoDataFound )
								{
							
									if ( !oStatusCheck.IsLoaded ) 
									{
										if ( bAdd ) 
										{
											// New review rows under an unloaded parent take their
											// key from NextProcessStateStatusCheckKey and are kept
											// only in memory until the parent itself is saved.
											oReviewCheck.ProcessStateReviewStatusCheckKey = NextProcessStateStatusCheckKey;
											res = oStatusCheck.ProcessStateReviewStatusChecks.Add( oReviewCheck );
										}
										grid.AcceptEdits();
										grid.Refresh( true );
									}
									else
									{
										oReviewCheck.ProcessStateStatusCheck.ProcessStateStatusCheckKey = oStatusCheck.ProcessStateStatusCheckKey;
									
										if (bAdd) 
										{
											res = oReviewCheck.BeginTransaction();
											if ( res.IsSuccess ) 
											{
												res = oReviewCheck.Add();
												if (res.IsSuccess) 
												{
													res = oReviewCheck.CommitTransaction();
													if ( res.IsSuccess ) 
													{
														// As in the other add paths, the review is added to
														// the parent's collection only after its own
														// transaction commits.
														res = oStatusCheck.ProcessStateReviewStatusChecks.Add( oReviewCheck );
														grid.AcceptEdits();
														grid.Refresh( true );
													}
												}
												else
												{
													res += oReviewCheck.RollBackTransaction();
												}
											}
										} 
										else 
										{	
											res = oReviewCheck.BeginTransaction();
											if ( res.IsSuccess ) 
											{
												res = oReviewCheck.Update();
												if (res.IsSuccess) 
												{
													res = oReviewCheck.CommitTransaction();
													if ( res.IsSuccess ) 
													{
														// The parent is reloaded by key after a committed
														// review update, as in the other two methods.
														res = oStatusCheck.LoadByKey();
														grid.AcceptEdits();
														grid.Refresh( true );
													}
												}
												else
												{
													res += oReviewCheck.RollBackTransaction();
												}
											}
										}
									}
								}
							}
						}
					}
				}
				catch(Exception e)
				{
					// Any exception in the review loop becomes a Severe result 30138 whose message
					// includes the exception text.
					res = new Result( 30138L, ResultSeverity.Severe,"Exception adding grid data" + e.Message, e);
				}
			}
			return res;
		}


		
		/// <summary>
		/// Checks a condition row in three stages: its condition type, then its approval code, then
		/// duplicates among the parent's existing condition checks. Each stage runs only while the
		/// result is still a success with data, so the first problem found is the one returned.
		/// </summary>
		private Result ValidateConditions(IProcessStateConditionStatusCheck oCond, IProcessStateStatusCheck oStatusCheck, bool bAdd)
		{
			Result res = Result.Success;

			// A missing condition type or an empty code skips type validation entirely and goes
			// straight to the approval-code stage.
			if (oCond.ConditionType != null && oCond.ConditionType.Code.Length > 0)
			{
                // A separate probe component carries the code and application type to be
                // validated, so the row's own type object is not changed unless validation passes.
                IConditionType oCondType = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);
				if (oCondType != null)
				{
                    oCondType.Code = oCond.ConditionType.Code;
                    oCondType.ApplicationType = oCond.ConditionType.ApplicationType;
						
					res = oCondType.ValidateConditionType();
					// An unknown code marks the grid's condition-type cell, and the failing or
					// NoDataFound result also blocks the later stages.
					if (res.HasFailed || res.IsNoDataFound)
					{
						//for 3850078: Condition failed Validate
						string gridGroup = GetGridName( "gCheckTypeCond" );
						string sKey = gridGroup + "!" + "gcConditionType";
						SetValidationMessage( sKey, "Invalid value for Condition Type");
					}
					else if( oCond.ConditionType.ConditionTypeKey > 1)
					{
                        IConditionType oCondTypeByKey = (IConditionType)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionType", null, CurrentUser);

						if ( oCondTypeByKey != null )
						{
							oCondTypeByKey.ConditionTypeKey = oCond.ConditionType.ConditionTypeKey;
							oCondTypeByKey.LoadByKey();
							if ( oCond.ConditionType.Code.ToUpper().Equals(oCondTypeByKey.Code.ToUpper()) &&
								oCond.ConditionType.Description.ToUpper().Equals ( oCondTypeByKey.Description.ToUpper() ) )
							{
								oCond.ConditionType = oCondTypeByKey;
							}

							else
							{
								oCondType.LoadByKey();
								oCond.ConditionType = oCondType;
							}
						}
					}
					else
					{
						// A key of 1 or less means the row has no stored type yet, so the loaded
						// probe becomes the row's condition type.
						oCondType.LoadByKey();
						oCond.ConditionType = oCondType;
					}
				}
			}

			//Validating Approval Code.
			if (res.IsSuccess && !res.IsNoDataFound  && oCond.ApprovalCode.Code != null && oCond.ApprovalCode.Code.Length > 0)
			{
			
				// The approval code is looked up only when it is non-null and non-empty; a failure
				// or missing match marks the approval cell.
				res = oCond.ApprovalCode.CheckInDatabase();
				if (res.HasFailed || res.IsNoDataFound)
				{
					string gridGroup = GetGridName( "gCheckTypeCond" );
					string sKey = gridGroup + "!" + "gcApproval";
					SetValidationMessage( sKey, "Invalid value for Approval Code");
				}
			}

			if (res.IsSuccess && !res.IsNoDataFound)
			{
				// Duplicate scan: an added row is compared with every existing check, while an
				// updated row skips the entry with its own key so it does not match itself.
				foreach(IProcessStateConditionStatusCheck objItemCond in oStatusCheck.ProcessStateConditionStatusChecks)
				{
					if ((( !bAdd && objItemCond.ProcessStateConditionStatusCheckKey != oCond.ProcessStateConditionStatusCheckKey ) ||  bAdd ))
					{
						if (objItemCond.ConditionType.ConditionTypeKey == oCond.ConditionType.ConditionTypeKey)
						{
                            // For a status-condition class check, any other entry with the same
                            // condition type key is a duplicate. The warning result with code 21
                            // is returned and the scan stops at the first match.
                            if ((int)oStatusCheck.CheckType == (int)CheckType.StatusConditionClass)
							{
                                res = new Result(21L, ResultSeverity.Warning, "Found existing Condition Type check");
                                string gridGroup = GetGridName("gCheckTypeCond");
                                string sKey = gridGroup + "!" + "gcConditionType";

                                SetValidationMessage(sKey, "Found existing Condition Type check");
								break;
							}

                            if ((int)oStatusCheck.CheckType == (int)CheckType.StatusConditionTypeAndApprovalClass)
							{
								// For a type-and-approval class check, the same type counts as a
								// duplicate only when both approval codes are blank (an existing
								// one may also be a single space), or when both are the same code
								// ignoring case. For example, "a1" against an existing "A1" is a
								// duplicate, while "a1" against "" is not.
								if ((oCond.ApprovalCode.Code.Length == 0 && 
									(objItemCond.ApprovalCode.Code.Length == 0 || objItemCond.ApprovalCode.Code.CompareTo(" ") == 0 )) ||
									( oCond.ApprovalCode.Code.Length >  0 && objItemCond.ApprovalCode.Code.ToUpper() == oCond.ApprovalCode.Code.ToUpper()) )
								{
                                    res = new Result(21L, ResultSeverity.Warning, "Found existing Condition Type and Approval Code check");
                                    string gridGroup = GetGridName("gCheckTypeCond");
                                    string sKey = gridGroup + "!" + "gcConditionType";

                                    SetValidationMessage(sKey, "Found existing Condition Type and Approval Code check");
									break;
								}
							}
						}
					}
				}
			}
			return res;
		}


		/// <summary>
		/// Checks a fee check's fee type and then its fee status, marking the grid's fee code and
		/// fee type cells under the fee grid when they are wrong.
		/// </summary>
		private Result ValidateFeeType(IProcessStateFeeStatusCheck oFeeCheck)
		{
			Result res = Result.Success;

			// The fee-type checks run only when both code and description are non-null; otherwise
			// the method goes straight to the status test.
			if ( res.IsSuccess  && !res.IsNoDataFound && oFeeCheck.FeeType.FeeCode != null && oFeeCheck.FeeType.FeeDescription != null)
			{
				// Both values are trimmed and written back, so input made only of spaces counts as
				// empty in the tests below.
				oFeeCheck.FeeType.FeeCode = oFeeCheck.FeeType.FeeCode.Trim();
				oFeeCheck.FeeType.FeeDescription = oFeeCheck.FeeType.FeeDescription.Trim();
				if (  (oFeeCheck.FeeType.FeeCode.Length > 0 && oFeeCheck.FeeType.FeeDescription.Length > 0 ))
				{

					//Search if the fee type entered is valid!

					res += oFeeCheck.FeeType.FeeLibraryType.LoadByID();
					if( res.IsSuccess && !res.IsNoDataFound)
					{
						res += oFeeCheck.FeeType.LoadByID();
					}
					
					if ( res.HasFailed || res.IsNoDataFound)
					{
						string gridGroup = GetGridName( "gCheckTypeFee" );
						string sKey = gridGroup + "!" + "gcFeeCode";
						SetValidationMessage( sKey, "Invalid value for Fee Type");
						sKey = gridGroup + "!" + "gcFeeType";
						SetValidationMessage( sKey, "Invalid value for Fee Type");
					}
					else if (oFeeCheck.FeeType.FeeTypeKey <= 1)
					{
						string gridGroup = GetGridName( "gCheckTypeFee" );
						string sKey = gridGroup + "!" + "gcFeeCode";
						SetValidationMessage( sKey, "Invalid value for Fee Type");
						sKey = gridGroup + "!" + "gcFeeType";
						SetValidationMessage( sKey, "Invalid value for Fee Type");
						res = new Result( 3857004L, ResultSeverity.Error, "Invalid value for Fee Type");
					}
				}
				else if ( oFeeCheck.FeeType.FeeCode.Length == 0 && 
					oFeeCheck.FeeType.FeeDescription.Length > 0)
				{
					string gridGroup = GetGridName( "gCheckTypeFee" );
					string sKey = gridGroup + "!" + "gcFeeCode";
					SetValidationMessage( sKey, "Invalid value for Fee Type");
					res += Result.NoDataFound;
				}
				else if (oFeeCheck.FeeType.FeeCode.Length > 0 && 
					oFeeCheck.FeeType.FeeDescription.Length == 0)
				{
					string gridGroup = GetGridName( "gCheckTypeFee" );
					string sKey = gridGroup + "!" + "gcFeeType";
					SetValidationMessage( sKey, "Invalid value for Fee Type");
					res += Result.NoDataFound;
				}
				else
				{
					// Both fields empty means no fee type was chosen, so the key is set to 1
					// without any lookup.
					oFeeCheck.FeeType.FeeTypeKey = 1;
				}
			}
			// The status test runs only while res is still a success, so a fee-type error above
			// hides it, and it then replaces res with error 3857004.
			if (res.IsSuccess && 
				oFeeCheck.FeeStatus == FeeStatus.None)
			{
				string gridGroup = GetGridName( "gCheckTypeFee" );
				string sKey = gridGroup + "!" + "gcFeeStatus";
				SetValidationMessage( sKey, "Fee Status cannot be None");
				res = new Result(3857004L, ResultSeverity.Error, "Fee Status cannnot be None");
			}
			return  res;
		}
	}
}
