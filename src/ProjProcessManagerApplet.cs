/*
 * A web applet behind the project process manager tree. It creates the business components that
 * the tree's pages edit, keeps its working values in session state between requests, and sets up
 * each page when it first loads. SetDefaultValues seeds session counters and adds one component
 * per string ID to CompList, creating each only if that ID is absent. RetrieveStateSettings and
 * SaveStateSettings carry the status-check hashtable across postbacks, and CleanUpStateSettings
 * removes every key the applet uses. InitView records the tree as the current page, and
 * InitialLoad reads "CurrentPage" to pick a page-specific loader that adjusts navigation bar
 * access IDs and control visibility.
 */
namespace Welririx.CDR.Project
{
	#region Imports
	using System;
	using System.Collections;
	using System.Resources;
	using System.Web.UI;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.Search;
	using Welririx.UI.Web.Controls;
	using Welririx.CDR.Project;
	using Welririx.Billing;
	#endregion

	public partial class ProjProcessManagerApplet : Welririx.CDR.CDRCommonApplet.CDRProcessManagerAppletBase
	{
		#region Constants

		/// <summary>
		/// ID of the responsible-account-holder drop-down control, kept alongside the tree node IDs
		/// below.
		/// </summary>
		const string RespAccountHolderDDBCtrlId ="ddbRespAccountHolder";
		const string m_PERMITSSYSTEM_ID	= "treeNodePermitsSystem";
		const string m_ROOT_DB_STR		= "";

		/// <summary>
		/// Display captions for the four fee categories. The prefixes after them use the same
		/// order: initial deposit, additional deposit, at cost, then standard (REGULAR_).
		/// </summary>
		const string m_InitialDeposit =			"Initial Deposit";
		const string m_AdditionalDeposit =		"Additional Deposit";
		const string m_AtCost =				"At Cost";
		const string m_Regular =					"Standard";
		const string m_INITIALDEPOSITPREFIX = "INITIALDEPOSIT_";
		const string m_ADDITIONALDEPOSITPREFIX = "ADDITIONALDEPOSIT_";
		const string m_ATCOSTPREFIX = "ATCOST_";
		const string m_REGULARPREFIX = "REGULAR_";

		const string  m_FEESCHEDULES_ID	= "treeNodeFeeSchedules";

		/// <summary>
		/// Keys into CompList and session state. m_FeeGroup, m_FeeType and m_FeeTypeLib each
		/// register a component in SetDefaultValues. m_FeeTypeKey is a session counter seeded to 1
		/// there.
		/// </summary>
		const string m_FeeGroup = "FeeGroup";
		const string m_FeeType = "FeeType";
		const string m_FeeTypeLib = "FeeTypeLib";
		const string m_FeeTypeKey = "FeeTypeKey";
		

		/// <summary>
		/// CompList IDs for the application type, bill type, category and the inspection, condition
		/// and review type collections. SetDefaultValues registers a component under each, and bill
		/// type only with a billing license.
		/// </summary>
		const string m_AppTypeCompId = "ApplType";
		const string m_BillTypeCompId = "BillType";
		const string m_CatTypeCompId = "ApplicationTypeCategory";
		const string m_InspTypeCollCompId = "InspectionType";
		const string m_ConditionTypeCollCompId = "ConditionType";
		const string m_ReviewTypeCollCompId = "ReviewType";

		/// <summary>
		/// CompList IDs for code-violation groups. SetDefaultValues registers components under
		/// m_InspTypeCVGroupCollId and m_ReviewTypeCVGroupId.
		/// </summary>
		const string m_InspTypeCVGroupCollId = "InspectionTypeCodeViolationGroup";
		const string m_InspTypeCVGroupId = "InspectionTypeCodeViolationGroupId";

		const string m_ReviewTypeCVGroupCollId = "ReviewTypeCodeViolationGroup";
		const string m_ReviewTypeCVGroupId = "ReviewTypeCodeViolationGroupId";

		const int	m_RootKey = 1;

		private const string m_PenaltyAssessmentCode_POPUPApplet = "Welririx.Billing.ManagePenaltyCodePopupApplet";
		private const string m_CODEControl = "ebPenaltyAssessmentCode";

		/// <summary>
		/// Access group keys for the type sources, kept as literal integers.
		/// </summary>
		const int m_ApplTypeSourceAccessGroupKey = 1960;
		const int m_ApplTypeParentAccessGroupKey = 1956;
		const int	m_InspTypeSourceAccessGroupKey = 2030;
		const int	m_ReviewTypeSourceAccessGroupKey = 2003;
		const int m_FeeTypeSourceAccessGroupKey = 6152;
		const int m_InspectionDetailTypeSourceAccessGroupKey = 1958;
		const int m_ReviewDetailTypeSourceAccessGroupKey = 1959;
		const int m_ApplicationDetailTypeSourceAccessGroupKey = 1957;

		const string m_APPLICATIONTYPES_ID	= "treeNodeApplicationTypes";

		const string m_ProjProcessState = "ApplicationProcessState";


		/// <summary>
		/// IDs of the process manager tree control, its root node and the milestone branch,
		/// followed by CompList and session keys for milestones and their status checks.
		/// </summary>
		const string m_PROCESSMANAGER_TREE_ID = "trProcessManagerTree";
		const string m_ROOT_ID			= "Root";
		const string m_ProcessState_ID	= "treeNodeProcessStates";
		/// <summary>
		/// m_ProjProcessStateStatusCheck is the CompList ID of the status-check component, and
		/// m_AllChecks is the session key that holds m_AllChecksHashTable.
		/// </summary>
		const string m_ProjProcessStateStatusCheck = "ProcessStateStatusCheck";
		const string m_ApProcessStateColl = "ApplicationTypeProcessStates";
		const string m_ApProcessState = "ApplicationTypeProcessState";
		const string m_AllChecks = "AllChecks";
		/// <summary>
		/// m_CheckKey is a session counter that SetDefaultValues seeds to 1.
		/// </summary>
		const string m_CheckKey = "StatusCheckKey";
		const string m_ConstraintsCollCompId = "Constraints";

		const string m_CONTRACTORLIC_ID	= "treeNodeContractorLicenses";
		const string m_LicGroup = "LicenseGroup";
		const string m_LicGroupColl = "LicenseGroups";

		/// <summary>
		/// IDs for the detail type collections and their members, one set each for applications,
		/// reviews and inspections.
		/// </summary>
		const string m_APPLICATIONDETAILTYPECOLLECTION_ID	= "ApplicationDetailTypes";
		const string m_APPLICATIONDETAILTYPE_ID				= "ApplicationDetailType";

		const string m_REVIEWDETAILTYPECOLLECTION_ID		= "ReviewDetailTypes";
		const string m_INSPECTIONDETAILTYPECOLLECTION_ID	= "InspectionDetailTypes";

		const string m_REVIEWDETAILTYPE_ID					= "ReviewDetailType";
		const string m_INSPECTIONDETAILTYPE_ID				= "InspectionDetailType";

		/// <summary>
		/// Class monikers in the form passed to ServerApplication.NewComponent.
		/// ApplicationTypeMoniker and ProcessStateMoniker are used that way in SetDefaultValues.
		/// </summary>
		const string ApplDetailTypeCollectionMoniker		= "Welririx.CDR.Project.ApplicationDetailTypeCollection";
		const string ApplDetailTypeMoniker					= "Welririx.CDR.Project.ApplicationDetailType";

		const string ApplicationTypeMoniker					= "Welririx.CDR.Project.ApplicationType";
		const string ProcessStateMoniker					= "Welririx.CDR.Project.ApplicationProcessState";

		const string ReviewDetailTypeCollectionMoniker		= "Welririx.CDR.Project.ReviewDetailTypeCollection";
		const string InspectionDetailTypeCollectionMoniker	= "Welririx.CDR.Project.InspectionDetailTypeCollection";

		const string ReviewDetailTypeMoniker				= "Welririx.CDR.Project.ReviewDetailType";
		const string InspectionDetailTypeMoniker			= "Welririx.CDR.Project.InspectionDetailType";

		/// <summary>
		/// Monikers of the detail applets, followed by the user control pages: AddOn pages for
		/// application types and plain pages for process states.
		/// </summary>
		const string ApplicationDetailAppletMoniker			= "Welririx.CDR.Project.ProjApplicationDetailApplet";
		const string ReviewDetailAppletMoniker				= "Welririx.CDR.Project.ProjReviewDetailApplet";
		const string InspectionDetailAppletMoniker			= "Welririx.CDR.Project.ProjInspectionDetailApplet";

		const string ApplicationDetailsATPage				= "/ProjApplicationDetailsAddOn.ascx";
		const string ApplicationDetailsPSPage				= "/ProjApplicationDetails.ascx";
		const string ReviewDetailsATPage					= "/ProjReviewDetailsAddOn.ascx";
		const string InspectionDetailsATPage				= "/ProjInspectionDetailsAddOn.ascx";
		const string ReviewDetailsPSPage					= "/ProjReviewDetails.ascx";
		const string InspectionDetailsPSPage				= "/ProjInspectionDetails.ascx";

		/// <summary>
		/// Node ID prefixes mark a detail node's group and kind. The '@' suffixes mark whether it
		/// hangs under an application type or a process state.
		/// </summary>
		const string m_DetailsGroupNodePrefix				= "DETAILSGROUP_";
		const string m_ApplicationDetailsNodePrefix			= "APPLICATIONDETAILS_";
		const string m_ReviewDetailsNodePrefix				= "REVIEWDETAILS_";
		const string m_InspectionDetailsNodePrefix			= "INSPECTIONDETAILS_";
		const string m_ApplicationTypeNodeSuffix			= "@APPLICATIONTYPE";
		const string m_ProcessStateNodeSuffix				= "@PROCESSSTATE";

		/// <summary>
		/// Tree captions for the detail group node and its three children.
		/// </summary>
		const string m_ApplicationDetailsNodeDisplayText	= "Application";
		const string m_DetailsGroupNodeDisplayText			= "Details";
		const string m_ReviewDetailsNodeDisplayText			= "Review";
		const string m_InspectionDetailsNodeDisplayText		= "Inspection";
		
		/// <summary>
		/// Messages shown when a status code is rejected as invalid or is already defined on the
		/// application type.
		/// </summary>
		const string INVALIDSTATUSCODE = "Invalid Status Code";
		const string STATUSCODEEXISTS  = "The Status Code has already been defined for this Application Type";


		//
		// AccessID, menu caption and handlers for object creation
		//
		const string CreateApplicationTypeDisplayText	= "Create Application Type";
		/// <summary>
		/// Menu captions for the other create actions. The handler names and access IDs that follow
		/// are listed in the same order.
		/// </summary>
		const string CreateCategoryDisplayText			= "Create Category";
		const string CreateFeeGroupDisplayText			= "Create Fee Group";
		const string CreateFeeTypeDisplayText			= "Create Fee Type";

		
		/// <summary>
		/// Handler names are kept as strings, one per create caption above.
		/// </summary>
		const string CreateApplicationTypeHandler		= "OnCreateApplicationType";
		const string CreateCategoryHandler				= "OnAddCategory";
		const string CreateFeeGroupHandler				= "OnAddFeeGroup";
		const string CreateFeeTypeHandler				= "OnAddFeeType";

		/// <summary>
		/// Access IDs that govern each create action, in the same order as the captions.
		/// </summary>
		const int CreateApplicationTypeAccessID	= 2625;
		const int CreateCategoryAccessID		= 2673;
		const int CreateFeeGroupAccessID		= 2651;
		const int CreateFeeTypeAccessID			= 2654;


		//m_APPLICATIONTYPES_ID
		const string EditApplicationTypeDisplayText	= "Open Application Type";
		/// <summary>
		/// The clone caption ends in a space so the source item's name can be appended.
		/// </summary>
		const string CloneApplicationTypeDisplayText	= "Create Application Type based on ";
		const string ChangeCategoryDisplayText			= "Change Application Type Category";

		const string EditApplicationTypeHandler		= "OnOpenApplicationType";
		const string CloneApplicationTypeHandler	= "OnCloneApplicationType";
		const string ChangeApplicationTypeCategoryHandler	= "OnChangeApplicationTypeCategory";


		/// <summary>
		/// Access ID for opening an application type. Cloning and changing category have no access
		/// ID constant here.
		/// </summary>
		const int EditApplicationTypeAccessID		= 2629;

		//m_FEESCHEDULES_ID
		const string  EditFeeTypeDisplayText		= "Open Fee Type";
		/// <summary>
		/// Captions, handlers and access IDs for opening fee types and milestones.
		/// </summary>
		const string EditProcessStateDisplayText	= "Open Milestone";

		const string EditFeeTypeHandler	= "OnUpdateFeeType";
		const string EditProcessStateHandler	= "OnEditProcessState";

		const int EditFeeTypeAccessID			= 2656;
		const int EditProcessStateAccessID		= 2638;

		/// <summary>
		/// Captions, handlers and access IDs for the five delete actions. The handlers are listed
		/// in a different order from the captions, so match them by name.
		/// </summary>
		const string DeleteApplicationTypeDisplayText	= "Delete Application Type";
		const string DeleteFeeTypeDisplayText	= "Delete Fee Type";
		const string DeleteCategoryDisplayText	= "Delete Category";
		const string DeleteFeeGroupDisplayText	= "Delete Fee Group";
		const string DeleteProcessStateDisplayText= "Delete Milestone";

		const string DeleteProcessStateHandler= "OnDeleteProcessState";
		const string DeleteApplicationTypeHandler	= "OnDeleteApplicationType";
		const string DeleteFeeTypeHandler	= "OnDeleteFeeType";
		const string DeleteFeeGroupHandler	= "OnDeleteFeeGroup";
		const string DeleteCategoryHandler	= "OnDeleteCategory";

		const int DeleteApplicationTypeAccessID		= 2627;
		const int DeleteFeeTypeAccessID			= 2663;
		const int DeleteCategoryAccessID		= 2674;
		const int DeleteFeeGroupAccessID		= 2652;
		const int DeleteProcessStateAccessID		= 2636;

		/// <summary>
		/// Open Fee Group and Rename Fee Group name the same handler, OnUpdateFeeGroup, and differ
		/// only in caption and access ID.
		/// </summary>
		const string OpenFeeGroupDisplayText	= "Open Fee Group";
		const string OpenFeeGroupHandler		= "OnUpdateFeeGroup";
		const int OpenFeeGroupAccessID			= 33345;

		const string RenameFeeGroupDisplayText	= "Rename Fee Group";
		const string RenameFeeGroupHandler		= "OnUpdateFeeGroup";
		const int RenameFeeGroupAccessID		= 2653;

		const string UpdateCategoryDisplayText	 = "Rename Category";
		const string UpdateCategoryHandler		= "OnUpdateCategory";
		const int UpdateCategoryAccessID		= 2675;

		#endregion

		/// <summary>
		/// This is the all status hashtable that holds all the applet information data.
		/// </summary>
		private Hashtable m_AllChecksHashTable;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ProjProcessManagerApplet()
		{
		}

		#region Properties

		/// <summary>
		/// Popup Source.
		/// </summary>
		protected string SessionPopupSource
		{
			// Appending "_SOURCE" to the instance ID gives every applet instance its own session
			// slot. CleanUpStateSettings removes that slot.
			get {return VContext.InstanceId + "_SOURCE";}
		}

		/// <summary>
		/// Flag defining MileStone or not.
		/// </summary>
		protected bool IsMileStone
		{
			// The null check comes first because unboxing a null state value to bool would throw.
			// An unset flag reads as false.
			get{return GetStateValue("IsMileStone") != null && (bool)GetStateValue("IsMileStone");}
			set{this.SaveStateValue("IsMileStone", value);}
		}

		/// <summary>
		/// Returns the url where the Process Manager tree resides
		/// </summary>
		protected override string PageUrl
		{
			get { return PagePath + "/ProjProcessManagerTree.aspx";}
		}

		/// <summary>
		/// Next ProcessStateStatusCheck Key
		/// </summary>
		private int NextProcessStateStatusCheckKey
		{
			// Every read of this getter advances the stored counter, so two reads return two
			// different keys. If nothing is stored it stores and returns 1. If 0 is stored, as
			// InitialLoadProcessStateStatusCheck sets it, the first read returns 1 and the next
			// returns 2.
			get
			{
				int candidateKey;
				if(GetStateValue<int?>("NextProcessStateStatusCheckKey").HasValue)
				{
					candidateKey = GetStateValue<int?>("NextProcessStateStatusCheckKey").Value + 1;
					SaveStateValue("NextProcessStateStatusCheckKey", candidateKey);

					return candidateKey;
				}
				else
				{
					SaveStateValue("NextProcessStateStatusCheckKey", 1);
					return 1;
				}
			}

			// Stores the value as given. The next read returns that value plus one.
			set
			{
				SaveStateValue("NextProcessStateStatusCheckKey", value);
			}
		}

		#endregion

		#region  Component Methods

		/// <summary>
		/// This method is invoked during the loading of the page.
		/// 
		/// It is responsible for setting any component properties that is desired prior to 
		/// executing the method.  This method is called before RetrieveStateSettings
		/// </summary>
		/// <returns>Result object indicating status and any error information</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			// Puts page validation in Detail mode before any components are built.
			this.PageValidationMode = Welririx.UI.Web.PageValidationMode.Detail;

			try
			{
                // Starts with an empty checks table and with both counters at 1. A later
                // RetrieveStateSettings replaces the table with the session copy.
                m_AllChecksHashTable = new Hashtable();
                this.SaveStateValue(m_CheckKey, 1);
                this.SaveStateValue(m_FeeTypeKey, 1);


				// Components are added only after the base defaults succeed. A failed base result
				// is returned without adding anything.
				result = base.SetDefaultValues();

				if (result.IsSuccess)
				{
					// Every block follows the same rule: look up the ID and create the component
					// only if it is missing. Repeated calls therefore keep components that already
					// exist. If the factory returns null, nothing is added and the ID stays
					// missing.
					if (CompList.GetByID(m_ProjProcessState) == null)
					{
						// The same ProcessStateMoniker is used again at m_ApProcessState, so two
						// separate process-state instances live under different IDs.
						IApplicationProcessState apProcessState = 
							(IApplicationProcessState)ServerApplication.NewComponent(
							ProcessStateMoniker, null, CurrentUser);
						if (apProcessState != null)
						{
							CompList.Add(apProcessState, m_ProjProcessState);
						}
					}

					if (CompList.GetByID(m_ProjProcessStateStatusCheck) == null)
					{
						// A direct cast throws if the factory returns another type, and the catch
						// below handles it. The 'as' casts used for application and bill types
						// yield null instead, so that block is skipped.
						IProcessStateStatusCheck psSC = (IProcessStateStatusCheck)ServerApplication.NewComponent("Welririx.CDR.Project.ProcessStateStatusCheck", null, CurrentUser);
						if (psSC != null)
						{
							CompList.Add(psSC, m_ProjProcessStateStatusCheck);
						}
					}

					if (CompList.GetByID(m_ApProcessState) == null)
					{
						IApplicationProcessState apProcessState = 
							(IApplicationProcessState)ServerApplication.NewComponent(
							ProcessStateMoniker, null, CurrentUser);
						if (apProcessState != null)
						{
							CompList.Add(apProcessState, m_ApProcessState);
						}
					}

					//
					// Application Type, bill type, appliction category, inspection type, review type and 
					// contractor license components

					if (CompList.GetByID(m_AppTypeCompId) == null)
					{
						IApplicationType apType = ServerApplication.NewComponent(
							ApplicationTypeMoniker, null, this.CurrentUser)
							as IApplicationType;
						if (apType != null)
						{
							this.CompList.Add(apType, m_AppTypeCompId);
						}
					}

					// The bill type component is created only when the user holds the CDR billing
					// license.
					if (HasCDRBillingLicense)
					{
						if (CompList.GetByID(m_BillTypeCompId) == null)
						{
							IBillType btType = ServerApplication.NewComponent(
								"Welririx.Billing.BillType", null, this.CurrentUser)
								as IBillType;
							if (btType != null)
							{
								this.CompList.Add(btType, m_BillTypeCompId);
							}
						}
					}

					if (CompList.GetByID(m_CatTypeCompId) == null)
					{
						IApplicationTypeCategory appCatType = (IApplicationTypeCategory)ServerApplication.NewComponent("Welririx.CDR.Project.ApplicationTypeCategory", null, CurrentUser);
						if (appCatType != null)
						{
							CompList.Add(appCatType, m_CatTypeCompId);
						}
					}

					if (CompList.GetByID(m_InspTypeCollCompId) == null)
					{
						IInspectionTypeCollection inspTypeColl = (IInspectionTypeCollection)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionTypeCollection", null, CurrentUser);
						if (inspTypeColl != null)
						{
							CompList.Add(inspTypeColl, m_InspTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_ConditionTypeCollCompId) == null)
					{
						IConditionTypeCollection conditionTypeColl = (IConditionTypeCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ConditionTypeCollection", null, CurrentUser);
						if (conditionTypeColl != null)
						{
							CompList.Add(conditionTypeColl, m_ConditionTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_ReviewTypeCollCompId) == null)
					{
						IReviewTypeCollection reviewTypeColl = (IReviewTypeCollection)ServerApplication.NewComponent("Welririx.CDR.Project.ReviewTypeCollection", null, CurrentUser);
						if (reviewTypeColl != null)
						{
							CompList.Add(reviewTypeColl, m_ReviewTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_InspTypeCVGroupCollId) == null)
					{
						IInspectionTypeCodeViolationGroupCollection inspTypeCVGCol = (IInspectionTypeCodeViolationGroupCollection)ServerApplication.NewComponent("Welririx.CDR.Project.InspectionTypeCodeViolationGroupCollection", null, CurrentUser);
						if (inspTypeCVGCol != null)
						{
							CompList.Add(inspTypeCVGCol, m_InspTypeCVGroupCollId);
						}
					}

					if (CompList.GetByID(m_ReviewTypeCVGroupId) == null)
					{
						IReviewTypeCodeViolationGroup reviewTypeCVG = (IReviewTypeCodeViolationGroup)ServerApplication.NewComponent("Welririx.CDR.Project.ReviewTypeCodeViolationGroup", null, CurrentUser);
						if (reviewTypeCVG != null)
						{
							CompList.Add(reviewTypeCVG, m_ReviewTypeCVGroupId);
						}
					}

					if (CompList.GetByID(m_FeeType) == null)
					{
						// Before it is registered, the project fee type's FeeLibraryType is set to
						// the Project product family.
						IFeeType fType = (IFeeType)ServerApplication.NewComponent("Welririx.CDR.Project.FeeType", null, CurrentUser);
						if (fType != null)
						{
							fType.FeeLibraryType.CDRProductFamily = Welririx.CDR.CDRProductFamily.Project;
							CompList.Add(fType, m_FeeType);
						}
					}

					if (CompList.GetByID(m_FeeTypeLib) == null)
					{
						// This is a second fee type, built from the Welririx.CDR.FeeType class
						// rather than the project one. AutoLoad is turned off and the family is
						// set to Project before it is stored under m_FeeTypeLib.
						Welririx.CDR.IFeeType fType = (Welririx.CDR.IFeeType)ServerApplication.NewComponent("Welririx.CDR.FeeType", null, CurrentUser);
						if (fType != null)
						{
							fType.AutoLoad = false;
							fType.CDRProductFamily = Welririx.CDR.CDRProductFamily.Project;
							CompList.Add(fType, m_FeeTypeLib);
						}
					}

					if (CompList.GetByID(m_FeeGroup) == null)
					{
						IFeeGroup fGroup = (IFeeGroup)ServerApplication.NewComponent("Welririx.CDR.Project.FeeGroup", null, CurrentUser);
						if (fGroup != null)
						{
							CompList.Add(fGroup, m_FeeGroup);
						}
					}

					if (CompList.GetByID(m_LicGroup) == null)
					{
						ILicenseGroup licGroup = (ILicenseGroup)ServerApplication.NewComponent("Welririx.CDR.Project.LicenseGroup", null, CurrentUser);
						if (licGroup != null)
						{
							CompList.Add(licGroup, m_LicGroup);
						}
					}
				}
			}
			catch(Exception ex)
			{
				// The error is shown in a box and result is returned as it stood when the throw
				// happened. A failure after a successful base call therefore still returns that
				// success.
				OpenErrorBox(ex);
			}

			return result;
		}

		/// <summary>
		/// This method removes all the state setting related to the applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first, then every session key this applet writes is cleared,
			// including the counters and the checks table.
			base.CleanUpStateSettings();

			this.ClearStateValue("CurrentPage");
			this.ClearStateValue("CurrentMode");
			this.ClearStateValue("CurrentStatusCheckMode");
			this.ClearStateValue("CheckTypeID");
			this.ClearStateValue(m_AllChecks );
			this.ClearStateValue(m_CheckKey);
			this.ClearStateValue(m_FeeGroup);
			this.ClearStateValue("PROCESSSTATE");
			this.ClearStateValue("AppTypeKey");
			this.ClearStateValue(m_FeeType);
			this.ClearStateValue("IsMileStone");
			this.ClearStateValue("Key");
			this.ClearStateValue("Action");
			this.ClearStateValue("CategoryKey");
			this.ClearStateValue("DtlTypeNode");
			this.ClearStateValue("FeeTypeNode");
			this.ClearStateValue(m_FeeTypeKey);
			this.ClearStateValue("NextProcessStateStatusCheckKey");

			// The popup source slot is kept in the raw session rather than applet state, so it is
			// removed directly.
			VContext.Session.Remove(this.SessionPopupSource);
		}

		

		/// <summary>
		/// This method retrieves all the variables stored in the session state and 
		/// reloads them into the local applet, restoring the applet to where the user
		/// left off (this is necessary for web based applets).
		/// </summary>
		/// <returns>Result object indicating status of the operation</returns>
		protected override Result RetrieveStateSettings() 
		{
			Welririx.Core.Result result = base.RetrieveStateSettings (); 

			// Replaces the table built in SetDefaultValues with whatever session holds under
			// m_AllChecks.
			m_AllChecksHashTable = (System.Collections.Hashtable)this.GetStateValue (m_AllChecks);
		
			return result;
		}


		/// <summary>
		/// This method saves the state of all the necessary state variables to the session.
		/// </summary>
		protected override void SaveStateSettings (bool final)
		{
			base.SaveStateSettings (final);
			// The current table, including any checks added during this request, is written back
			// under the same key that RetrieveStateSettings reads.
			this.SaveStateValue (m_AllChecks , m_AllChecksHashTable); 


		} 

		/// <summary>
		/// This method is called by the framework after the applet instance has been created
		/// </summary>
		/// <returns></returns>
		public override Result InitView()
		{
			// Stores the tree page name as a string. InitialLoad has no branch for that name, so
			// the tree's first load does no page-specific setup.
			this.SaveStateValue("CurrentPage","ProjProcessManagerTree.aspx");
			return SetViewPage(PageUrl);	
		}

		/// <summary>
		/// This method is called by the framework on the initial load of applet pages and sets up
		/// any default data.  
		/// </summary>
		/// <returns>Result object indicating status and any error information</returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			try
			{
				result = base.InitialLoad();
				if (result.IsSuccess)
				{
					// CurrentPage may hold a page file name string or an ApplicationCurrentPage
					// value. Any other value, or none, skips all page-specific loading.
					object objCurrentPage = this.GetStateValue("CurrentPage");
                    if ((objCurrentPage is string))
                    {
                        string sPage = (string)this.GetStateValue("CurrentPage");

                        // Each branch matches the stored page file name exactly and calls the
                        // loader for that page. The bool argument tells the loader whether the
                        // page is the AddOn variant.
                        if (sPage.CompareTo("ProjProcessManagerProcessState.aspx") == 0)
                        {
                            result = InitialLoadProcessState();

                        }
                        else if (sPage.CompareTo("ProjFeeAtCostSetup.aspx") == 0)
                        {
                            // When editing a milestone, the process-state edit box is hidden and
                            // its Bind and Moniker are cleared before the at-cost loader runs.
                            if (this.IsMileStone)
                            {
                                EditBox ebPS = (EditBox)this.FindControl("ebProcessState");
                                if (ebPS != null)
                                {
                                    ebPS.Visible = false;
                                    ebPS.Bind = "";
                                    ebPS.Moniker = "";
                                }
                            }

                            result = InitialLoadAtCostFeeSetup(false);
                        }
                        else if (sPage.CompareTo("ProjFeeAdditionalSetup.aspx") == 0 || sPage.CompareTo("ProjFeeAdditionalSetupBilling.aspx") == 0)
                        {
                            // Same milestone handling as the at-cost branch, applied to both the
                            // plain and billing additional-fee pages.
                            if (this.IsMileStone)
                            {
                                EditBox ebPS = (EditBox)this.FindControl("ebProcessState");
                                if (ebPS != null)
                                {
                                    ebPS.Visible = false;
                                    ebPS.Bind = "";
                                    ebPS.Moniker = "";
                                }
                            }

                            result = InitialLoadAdditionalFeeSetup(false);
                        }
                        else if (sPage.CompareTo("ProjFeeInitialDepositSetup.aspx") == 0 || sPage.CompareTo("ProjFeeInitialDepositSetupBilling.aspx") == 0)
                        {
                            // Same milestone handling, applied to both the plain and billing
                            // initial-deposit pages.
                            if (this.IsMileStone)
                            {
                                EditBox ebPS = (EditBox)this.FindControl("ebProcessState");
                                if (ebPS != null)
                                {
                                    ebPS.Visible = false;
                                    ebPS.Bind = "";
                                    ebPS.Moniker = "";
                                }
                            }

                            result = InitialLoadInitialDepositFeeSetup(false);
                        }
                        else if (sPage.CompareTo("ProjFeeSetup.aspx") == 0)
                        {
                            // Puts client focus on the fee description box, then runs the fee
                            // loader in non-AddOn mode.
                            ProjFeeSetup setupFee = VContext.Page as ProjFeeSetup;
                            setupFee.AddCommand(new CmdSetFocus(setupFee.FeeDescription.ClientID));

                            result = InitialLoadFeeSetup(false);
                        }
                        else if (sPage.CompareTo("ProjFeeSetup.aspx") == 0)
                        {
                            ProjFeeSetup setupFee = VContext.Page as ProjFeeSetup;
                            setupFee.AddCommand(new CmdSetFocus(setupFee.FeeDescription.ClientID));

                            result = InitialLoadFeeSetup(true);
                        }
                        else if (sPage.CompareTo("ProjFeeStandard.aspx") == 0)
                        {
                            // The standard fee page gets the same focus command, with the fee
                            // loader in AddOn mode.
                            ProjFeeStandard setupFee = VContext.Page as ProjFeeStandard;
                            setupFee.AddCommand(new CmdSetFocus(setupFee.FeeDescription.ClientID));

                            result = InitialLoadFeeSetup(true);
                        }
                        else if (sPage.CompareTo("ProjFeeInitialDeposit.aspx") == 0)
                        {
                            result = InitialLoadInitialDepositFeeSetup(true);
                        }
                        else if (sPage.CompareTo("ProjFeeAdditionalDeposit.aspx") == 0)  //bug 13264 - additional deposits cannot be set-up via project process manager
                        {
                            result = InitialLoadAdditionalFeeSetup(true);
                        }
                        else if (sPage.CompareTo("ProjFeeAtCost.aspx") == 0)
                        {
                            result = InitialLoadAtCostFeeSetup(true);
                        }
                        else if (sPage.CompareTo("ProjProcessManagerStatusCheck.aspx") == 0)
                        {
                            // The status-check page resets the key counter and prepares its
                            // drop-down in InitialLoadProcessStateStatusCheck.
                            result = InitialLoadProcessStateStatusCheck();
                        }
                        else if (sPage.CompareTo("ProjFeeGroup.aspx") == 0)
                        {
                            result = InitialLoadFeeGroup();
                        }
                        else if (sPage.CompareTo("ProjApplicationTypeData.aspx") == 0)
                        {
                            result = InitialLoadApplicationTypeData();
                        }
                        else if (sPage.CompareTo("ProjContractorLicenseGroup.aspx") == 0
                            || sPage.CompareTo("ProjContractorLicenseGroupAddOn.aspx") == 0)
                        {
                            result = InitialLoadLicenseGroup();
                        }
                    }
                    else if (objCurrentPage is ApplicationCurrentPage)
                    {
                    // An enum-valued CurrentPage is acted on only for ApplicationType. Other
                    // values do nothing.
                    ApplicationCurrentPage page = (ApplicationCurrentPage)objCurrentPage;

						if (page == ApplicationCurrentPage.ApplicationType)
						{
							result = InitialLoadApplicationTypeData();
						}
					}
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// For a milestone, disables the process-state edit box but leaves it visible. It always
		/// returns Success.
		/// </summary>
		private Result DisableAddOn()
		{
			Result result = Result.Success;

			if (this.IsMileStone)
			{
				EditBox ebPS = (EditBox)this.FindControl("ebProcessState");
				if (ebPS != null)
				{
					ebPS.Enabled = false;
				}
			}
			return result;
		}



        /// <summary>
        /// Setup the ProcessState setup.
        /// </summary>
        /// <returns>Result of success or failure.</returns>
        private Result InitialLoadProcessState()
        {
            Result result = Result.Success;
            try
            {
                // Fire only if it update event
                string currMode = (string)this.GetStateValue("CurrentMode");
                // The navigation bar's first item gets the open-milestone access ID only in Update
                // mode. Other modes keep the page's own setting.
                if (currMode == "Update")
                {
                    NavigationBar navBar = (NavigationBar)this.FindControl("nbProjProcessManagerProcessState");

                    if (navBar != null)
                    {
                        // Use Open Process State Access Id
                        navBar.Items[0].ViewAccessId = 2637;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }


        /// <summary>
        /// To set up the configured object to the fee edit control.
        /// </summary>
        /// <returns>Result of success or failure.</returns>
        private Result InitialLoadFeeSetup(bool bAddOn)
        {
            Result result = Result.Success;
            try
            {
                // Folds DisableAddOn's result into this one with +=, then continues.
                result += DisableAddOn();

                // Fire only if it update event
                string currMode = (string)this.GetStateValue("CurrentMode");
                // Looks up controls through the page cast to ProjFeeStandard.
                ProjFeeStandard objPage = this.Page as ProjFeeStandard;
                if (currMode == "Update")
                {
                    // Both branches give the first navigation item the edit fee type access ID,
                    // and only in Update mode.
                    if (bAddOn)
                    {
                        NavigationBar navBar = (NavigationBar)objPage.FindControl("nbFeeSetup");

                        if (navBar != null)
                        {
                            navBar.Items[0].ViewAccessId = EditFeeTypeAccessID;
                        }
                    }
                    else
                    {
                        NavigationBar navBar = (NavigationBar)objPage.FindControl("nbFeeSetup");

                        if (navBar != null)
                        {
                            navBar.Items[0].ViewAccessId = EditFeeTypeAccessID;
                        }
                    }
                }

                // With the billing license, the penalty assessment code box and the
                // delinquency-exempt checkbox are shown. Without it they keep the page's own
                // visibility.
                if (HasCDRBillingLicense)
                {
                    EditBox ebPAC = (EditBox)objPage.FindControl(m_CODEControl);
                    if (ebPAC != null)
                    {
                        ebPAC.Visible = true;
                    }

                    CheckBox cbDEX = (CheckBox)objPage.FindControl("cbDelinquencyExempt");
                    if (cbDEX != null)
                    {
                        cbDEX.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }


        /// <summary>
		/// Setup the ProcessStateStatusCheck setup.
		/// </summary>
		/// <returns>Result of success or failure.</returns>
		private Result InitialLoadProcessStateStatusCheck()
		{
			Result result = Result.Success;
			try
			{
				// Resets the counter to 0 so the first key drawn on this page is 1.
				this.NextProcessStateStatusCheckKey = 0;

				// Fire only if it update event
				string currMode = (string)this.GetStateValue("CurrentStatusCheckMode");
				if (currMode == "Update")
				{
					NavigationBar navBar = (NavigationBar)this.FindControl("nbProjProcessStateStatusCheck");

					if (navBar != null)
					{
						navBar.Items[0].ViewAccessId = 2736;
					}
				}

				// The control is found by its decorated name, but the removal command targets the
				// plain ID "ddbStatusChecks".
				DropDownBox ddbStatus = (DropDownBox)this.FindControl(this.GetDecoratedName("ddbStatusChecks"));
													
				if(ddbStatus != null)
				{
					EnumerationUtil EnumUtil; 

					// Without the code enforcement license, the code enforcement case status
					// option is removed from the drop-down on the client. It is matched by its
					// enumeration display text.
					if (!this.CurrentUser.HasLicense("CDR Code Enforcement"))
					{
						EnumUtil = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(ProjectProcessStateCheckType));
						Page.AddCommand(new CmdRemoveDropDownSelection("ddbStatusChecks", EnumUtil.GetDisplayText(ProjectProcessStateCheckType.CodeEnforcementCaseStatus)));
					}
				}

				// Calls CheckTypeSwap with the status-check component's current check type, and
				// its result replaces the one built so far. If the component is missing, the
				// result stays Success.
				IProcessStateStatusCheck psSC = (IProcessStateStatusCheck) CompList.GetByID(m_ProjProcessStateStatusCheck);
				if(psSC!= null)
				{
					result = CheckTypeSwap(psSC.CheckType);
				}		
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		#endregion
	}
}
