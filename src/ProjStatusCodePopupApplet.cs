/*
 * A search popup that lists project status codes for one application type. A caller opens it with
 * InitView(modal, key): that registers an ApplicationProcessState component and saves the type key
 * in state. InitialLoad then loads the component for that key. PerformSearch rewrites the user's
 * criteria into status-code filters for the same key, and CleanUpStateSettings clears the key when
 * the popup ends. Two structs beside the applet hold error codes and message texts.
 */
using System;
using System.ComponentModel;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Common;
using Welririx.Common.Utilities;
using Welririx.Common.UI.Data.BOMaintenance;
using Welririx.Search;
using Welririx.UI.Data;
using Welririx.UI.Data.Web;
using Welririx.UI.Web;
using Welririx.UI.Web.Utilities;

namespace Welririx.CDR.Project
{
	#region Using CDR Statements
	using CDR.Project;
	using Common.UI.Data.BOMaintenance;
	#endregion
	#region References

	#endregion References
public class ProjStatusCodePopupApplet : SearchApplet
{
		#region Constructors and Destructors

		public ProjStatusCodePopupApplet()
		{
		}

		#endregion Constructors
protected string SessionApplTypeKey
{
	get
	{
		// Prefixing the instance id gives each applet instance its own session key, so two popups
		// open at once do not share a value.
		return VContext.InstanceId + "_APPLTYPEKEY";
	}
} 
public override Welririx.Core.Result InitView() 
{ 
// This overload registers no component and saves no type key, so InitialLoad loads nothing and
// PerformSearch reads the key from state with nothing saved here.
return base.InitView(true, PagePath + @"/ProjStatusCodePopup.ascx"); 
}
		public Welririx.Core.Result InitView( bool modal ) 
		{
			// The component is created by its type name, and a null return is checked, so the
			// popup can still open without it.
			IApplicationProcessState component = ( IApplicationProcessState ) ServerApplication.NewComponent( "Welririx.CDR.Project.ApplicationProcessState", null, CurrentUser );
if ( component != null )
			{
				// The id "ProjTypeProcessStates" must match the one InitialLoad uses to look the
				// component up.
				CompList.Add( ( Welririx.Core.Business.IComponent ) component, "ProjTypeProcessStates" );
			}
				return base.InitView( modal, true, PagePath + @"/ProjStatusCodePopup.ascx", new DBOperativeCollection() ); 
}
		public Welririx.Core.Result InitView( bool modal, int nProjApplTypeKey ) 
		{
			// The modal overload runs first so the component is registered before the key is saved
			// for InitialLoad and PerformSearch.
			Result retResult = InitView( modal );
			SaveStateValue( "ProjTypeKey", nProjApplTypeKey );
			return retResult; 
		}
		#region Public Properties

		#endregion Public Properties
#region Control Event Handlers

		#endregion Control Event Handlers
#region Events

		#endregion Events
#region Public Methods

		#endregion Public Methods
#region Protected Methods

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();

			if ( result.IsSuccess )
			{
				// After the base load succeeds the result is reset, so the method returns plain
				// Success rather than the summed result.
				result = Result.Success;
				int nProjApplTypeKey = Converter.CastToInt( GetStateValue( "ProjTypeKey" ) );
				//  load the process states of the application type.
				IApplicationProcessState compProjStates = ( IApplicationProcessState ) CompList.GetByID( "ProjTypeProcessStates" );
// When InitView(modal) has not registered the component, loading the process states is skipped.
if ( compProjStates != null )
				{
					(( IApplicationTypeBase ) (( IApplicationProcessStateBase ) compProjStates).ApplicationType).ApplicationTypeKey = nProjApplTypeKey;
					( ( Welririx.Core.Business.IComponent ) compProjStates ).LoadByKey();
				}
			}
			return result;
		}

		protected override Welririx.Core.Result PerformSearch( Welririx.Core.Data.DBOperativeCollection wheres, bool substitute ) 
		{ 
			Welririx.Core.Result result = Welririx.Core.Result.Success; 
			int nApplTypeKey = Welririx.Core.Converter.CastToInt( GetStateValue( "ProjTypeKey" ) ); 
			// A null collection becomes an empty one so the application type filter below is still
			// applied.
			if(wheres == null) 
			{ 
				wheres = new Welririx.Core.Data.DBOperativeCollection(); 
			} 
			else if(wheres.Count > 0) 
			{ 
				// The first criterion is taken as the code the user typed and cast to string, then
				// replaced by a Like match on StatusCode.Code, for example a value "AB%" becomes
				// StatusCode.Code Like "AB%".
				string strCode = ( string )wheres[ 0 ].Value; 
				wheres.RemoveAt(0); 
				wheres.Add( new Welririx.Core.Data.IDOperativeByCommonID("CDR.Project", "StatusCodeLink.StatusCode.Code", Welririx.Core.Data.ComparisonOperator.Like, strCode)); 
			} 
			// By this point wheres is never null, so this block always runs and the search always
			// happens.
			if(wheres != null) 
			{ 
				wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.Project", "StatusCodeLink.ApplicationTypeKey", Welririx.Core.Data.ComparisonOperator.Equal, nApplTypeKey)); 
            // Only apply the effective date filters if the effective only flag is set
				string effectiveOnlyName = GetDecoratedName( "cbEffectiveOnly" );
string sAppName = "CDR.Project";
string objName = "StatusCodeLink";
// A null decorated name counts as checked, so the date filters apply unless the checkbox exists
// and is cleared.
if ( effectiveOnlyName == null || ( Boolean ) this.GetControlValue( effectiveOnlyName ) )
				{
					// EffectiveDate is null OR date is less than or equal to today's date
					Welririx.Core.Data.DBOperativeCollection setColl = new Welririx.Core.Data.DBOperativeCollection();
					setColl.Add( new Welririx.Core.Data.IDOperativeByCommonID( sAppName, objName + ".StatusCode.EffectiveDate", Welririx.Core.Data.ComparisonOperator.IsNull, "null" ) );
					setColl.Add( new Welririx.Core.Data.IDOperativeByCommonID( sAppName, objName + ".StatusCode.EffectiveDate", Welririx.Core.Data.ComparisonOperator.LessOrEqual, Welririx.Core.ServerApplication.GetDateToday() ) );
					// The two tests are joined with Or inside the nest and the nest is joined to
					// the outer criteria with And, giving (EffectiveDate is null or on or before
					// today) And the other filters.
					wheres.Add( new Welririx.Core.Data.IDOpNestCollection( setColl, Welririx.Core.Data.Concatinator.Or, Welririx.Core.Data.Concatinator.And ) );
					// ExpireDate is null OR date is greater than or equal to today's date 
					Welririx.Core.Data.DBOperativeCollection expColl = new Welririx.Core.Data.DBOperativeCollection();
					expColl.Add( new Welririx.Core.Data.IDOperativeByCommonID( sAppName, objName + ".StatusCode.ExpireDate", Welririx.Core.Data.ComparisonOperator.IsNull, "null" ) );
					expColl.Add( new Welririx.Core.Data.IDOperativeByCommonID( sAppName, objName + ".StatusCode.ExpireDate", Welririx.Core.Data.ComparisonOperator.GreaterOrEqual, Welririx.Core.ServerApplication.GetDateToday() ) );
					// Together with the effective nest this keeps only codes whose date window
					// contains today.
					wheres.Add( new Welririx.Core.Data.IDOpNestCollection( expColl, Welririx.Core.Data.Concatinator.Or, Welririx.Core.Data.Concatinator.And ) ); 
				} 
				result = base.PerformSearch( wheres, substitute ); 
			}
			return result; 
		}
		protected override void CleanUpStateSettings()
		{
			// The saved type key is removed before the base cleanup so a later opening must supply
			// a key again.
			ClearStateValue( "ProjTypeKey" );
			base.CleanUpStateSettings();
		}
		#endregion Protected Methods
}
#region Struct StatusCodeAppletError

	/// <summary>
	/// Error Codes that are returned by the Applet through the Result.
	/// </summary>
	public struct StatusCodeAppletError
	{
		/// <summary>
		/// Numeric codes that pair with the message constants of the same name in
		/// StatusCodeAppletErrorMsg.
		/// </summary>
		public const int NOGROUPKEY = 1;
		public const int CANNOTDELETE = 2;
		}
#endregion // Struct StatusCodeAppletError
#region Struct StatusCodeAppletErrorMsg

	/// <summary>
	/// Error Messages that are returned by the Applet through the Result.
	/// </summary>
	public struct StatusCodeAppletErrorMsg
	{
		public const string NOGROUPKEY = "No group key was found for the Duplicate Per Status Code node.";
		/// <summary>
		/// The text states a maximum length of 10 characters for a status code.
		/// </summary>
		public const string STATUSCODELEN = "Status code length exceeds maximum length of 10.";
		public const string STATUSCODEDUP = "Status Code already exists";
	}
#endregion // Struct StatusCodeAppletErrorMsg
}
