using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Project
{
	#region Interfaces
	/// <summary>
	/// A fee type of an application type: a library fee with its setup.
	/// </summary>
	public interface IFeeType : IComponent
	{
		int FeeTypeKey { get; set; }
		IApplicationType ApplicationType { get; set; }
		Welririx.CDR.IFeeType FeeLibraryType { get; set; }
		Welririx.CDR.IFeeType InitialDepositFeeLibraryType { get; set; }
		IApplicationProcessState AddOnProcessState { get; set; }
		IApplicationProcessState AdditionalDepositMilestone { get; set; }
		IApplicationProcessState PayFeeMilestone { get; set; }
		IEventHandler AddOnConditionFormula { get; set; }
		IEventHandler QuantityFormula { get; set; }
		IEventHandler MinimumBalanceFormula { get; set; }
		IEventHandler ValueFormula { get; set; }
		IFeeGroup FeeGroup { get; set; }
		decimal Quantity { get; set; }
		decimal Value { get; set; }
		decimal MinimumBalance { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		FeeTypeUsedFor UsedFor { get; set; }
		ApplicationFeeType FeeClass { get; set; }
		IFeeInspectionTypeLinkCollection InspectionTypes { get; }
		IFeeReviewTypeLinkCollection ReviewTypes { get; }
		string FeeCode { get; set; }
		string FeeDescription { get; set; }
	}

	public interface IFeeTypeCollection : IComponentCollection
	{
		int ApplicationType { get; set; }
		int AddOnProcessState { get; set; }
	}
	#endregion

	#region FeeType
	/// <summary>
	/// A fee type of an application type: a library fee with its setup.
	/// </summary>
	[Table("PROJFEETYPE", Key = "FeeTypeKey", Id = "ApplicationType,AddOnProcessState,FeeLibraryType")]
	public class FeeType : Component, IFeeType
	{
		#region Properties
		public int FeeTypeKey { get; set; }
		public IApplicationType ApplicationType
		{
			get { return Ref<IApplicationType>(); }
			set { SetRef(value); }
		}
		public Welririx.CDR.IFeeType FeeLibraryType
		{
			get { return Ref<Welririx.CDR.IFeeType>(); }
			set { SetRef(value); }
		}
		public Welririx.CDR.IFeeType InitialDepositFeeLibraryType
		{
			get { return Ref<Welririx.CDR.IFeeType>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState AddOnProcessState
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState AdditionalDepositMilestone
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public IApplicationProcessState PayFeeMilestone
		{
			get { return Ref<IApplicationProcessState>(); }
			set { SetRef(value); }
		}
		public IEventHandler AddOnConditionFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IEventHandler QuantityFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IEventHandler MinimumBalanceFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IEventHandler ValueFormula
		{
			get { return Ref<IEventHandler>(); }
			set { SetRef(value); }
		}
		public IFeeGroup FeeGroup
		{
			get { return Ref<IFeeGroup>(); }
			set { SetRef(value); }
		}
		public decimal Quantity { get; set; }
		public decimal Value { get; set; }
		public decimal MinimumBalance { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }
		public FeeTypeUsedFor UsedFor { get; set; }
		[Children("FeeType")]
		public IFeeInspectionTypeLinkCollection InspectionTypes
		{
			get { return Children<IFeeInspectionTypeLinkCollection>(); }
		}
		[Children("FeeType")]
		public IFeeReviewTypeLinkCollection ReviewTypes
		{
			get { return Children<IFeeReviewTypeLinkCollection>(); }
		}
		#endregion

		#region Methods
		/// <summary>The class of the library fee (standard, at cost, initial or additional deposit).</summary>
		[NotStored]
		public ApplicationFeeType FeeClass
		{
			get { return FeeLibraryType.FeeClass; }
			set { FeeLibraryType.FeeClass = value; }
		}

		/// <summary>The code of the library fee.</summary>
		[NotStored]
		public string FeeCode
		{
			get { return FeeLibraryType.FeeCode; }
			set { FeeLibraryType.FeeCode = value; }
		}

		/// <summary>The description of the library fee.</summary>
		[NotStored]
		public string FeeDescription
		{
			get { return FeeLibraryType.FeeDescription; }
			set { FeeLibraryType.FeeDescription = value; }
		}

		/// <summary>
		/// Adds the fee type; a key of 1 or less is the placeholder of a new fee type, so it gets a new key.
		/// </summary>
		public override Result Add()
		{
			if (FeeTypeKey <= 1)
			{
				FeeTypeKey = 0;
			}
			return base.Add();
		}

		/// <summary>
		/// Loads the fee type of the same application type and library fee whose add-on milestone has the
		/// code of AddOnProcessState (blank: no milestone); NoDataFound when there is none.
		/// </summary>
		public override Result LoadByID()
		{
			FeeTypeCollection same = new FeeTypeCollection { UserInfo = UserInfo };
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.Project", "FeeType.ApplicationType", ComparisonOperator.Equal, ApplicationType.ApplicationTypeKey));
			where.Add(new IDOperativeByCommonID("CDR.Project", "FeeType.FeeLibraryType", ComparisonOperator.Equal, FeeLibraryType.FeeTypeKey));
			Result result = same.Load(where);
			string code = Converter.CastToString(AddOnProcessState.Code).Trim();
			foreach (FeeType feeType in same)
			{
				if (Converter.CastToString(feeType.AddOnProcessState.Code).Trim() == code)
				{
					FeeTypeKey = feeType.FeeTypeKey;
					return LoadByKey();
				}
			}
			IsLoaded = false;
			return result.IsSuccess ? Result.NoDataFound : result;
		}
		#endregion
	}

	/// <summary>
	/// Fee types; filtered by the properties that are set.
	/// </summary>
	public class FeeTypeCollection : ComponentCollection<FeeType>, IFeeTypeCollection
	{
		public int ApplicationType { get; set; }
		public int AddOnProcessState { get; set; }

		#region Fee classes
		/// <summary>The standard fee types among the items (the standard fee grids show these).</summary>
		public IList StandardFees
		{
			get { return OfClass(ApplicationFeeType.Standard); }
		}

		/// <summary>The at-cost fee types among the items.</summary>
		public IList AtCostFees
		{
			get { return OfClass(ApplicationFeeType.AtCostTimesMaterial); }
		}

		/// <summary>The initial deposit fee types among the items.</summary>
		public IList InitialDepositFees
		{
			get { return OfClass(ApplicationFeeType.InitialDeposit); }
		}

		/// <summary>The additional deposit fee types among the items.</summary>
		public IList AdditionalDeposits
		{
			get { return OfClass(ApplicationFeeType.AdditionalDeposit); }
		}

		private IList OfClass(ApplicationFeeType feeClass)
		{
			ArrayList items = new ArrayList();
			foreach (FeeType feeType in this)
			{
				if (feeType.FeeClass == feeClass)
				{
					items.Add(feeType);
				}
			}
			return items;
		}
		#endregion
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// An inspection type an at-cost fee type charges for.
	/// </summary>
	public interface IFeeInspectionTypeLink : IComponent
	{
		int FeeInspectionTypeLinkKey { get; set; }
		IFeeType FeeType { get; set; }
		IInspectionType InspectionType { get; set; }
	}

	public interface IFeeInspectionTypeLinkCollection : IComponentCollection
	{
		int FeeType { get; set; }
	}
	#endregion

	#region FeeInspectionTypeLink
	/// <summary>
	/// An inspection type an at-cost fee type charges for.
	/// </summary>
	[Table("PROJFEEINSPTYPE", Key = "FeeInspectionTypeLinkKey")]
	public class FeeInspectionTypeLink : Component, IFeeInspectionTypeLink
	{
		#region Properties
		public int FeeInspectionTypeLinkKey { get; set; }
		public IFeeType FeeType
		{
			get { return Ref<IFeeType>(); }
			set { SetRef(value); }
		}
		public IInspectionType InspectionType
		{
			get { return Ref<IInspectionType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// FeeInspectionTypeLink collection.
	/// </summary>
	public class FeeInspectionTypeLinkCollection : ComponentCollection<FeeInspectionTypeLink>, IFeeInspectionTypeLinkCollection
	{
		public int FeeType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A review type an at-cost fee type charges for.
	/// </summary>
	public interface IFeeReviewTypeLink : IComponent
	{
		int FeeReviewTypeLinkKey { get; set; }
		IFeeType FeeType { get; set; }
		IReviewType ReviewType { get; set; }
	}

	public interface IFeeReviewTypeLinkCollection : IComponentCollection
	{
		int FeeType { get; set; }
	}
	#endregion

	#region FeeReviewTypeLink
	/// <summary>
	/// A review type an at-cost fee type charges for.
	/// </summary>
	[Table("PROJFEEREVTYPE", Key = "FeeReviewTypeLinkKey")]
	public class FeeReviewTypeLink : Component, IFeeReviewTypeLink
	{
		#region Properties
		public int FeeReviewTypeLinkKey { get; set; }
		public IFeeType FeeType
		{
			get { return Ref<IFeeType>(); }
			set { SetRef(value); }
		}
		public IReviewType ReviewType
		{
			get { return Ref<IReviewType>(); }
			set { SetRef(value); }
		}
		#endregion
	}

	/// <summary>
	/// FeeReviewTypeLink collection.
	/// </summary>
	public class FeeReviewTypeLinkCollection : ComponentCollection<FeeReviewTypeLink>, IFeeReviewTypeLinkCollection
	{
		public int FeeType { get; set; }
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A group of fee types in the fee schedules.
	/// </summary>
	public interface IFeeGroup : IComponent
	{
		int FeeGroupKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
		Result GetFeeGroupsByApplicationType(ref System.Data.DataSet groups, string applicationType);
	}

	public interface IFeeGroupCollection : IComponentCollection
	{
	}
	#endregion

	#region FeeGroup
	/// <summary>
	/// A group of fee types in the fee schedules.
	/// </summary>
	[Table("PROJFEEGROUP", Key = "FeeGroupKey", Id = "Code")]
	public class FeeGroup : Component, IFeeGroup
	{
		#region Properties
		public int FeeGroupKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		#endregion

		#region Methods
		/// <summary>The fee groups (code, description) that hold fee types of an application type (by name).</summary>
		public Result GetFeeGroupsByApplicationType(ref System.Data.DataSet groups, string applicationType)
		{
			SqlBuilder builder = new SqlBuilder(UserInfo.UsersDefaultProvider);
			builder.InitializeQuery();
			DBOperativeCollection where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.Project", "FeeType.ApplicationType.ApplicationType", ComparisonOperator.Equal, applicationType));
			builder.SetAllWhereOperatives(where);
			builder.AddSelectColumn("CDR.Project", "FeeType.FeeGroup.Code");
			builder.AddSelectColumn("CDR.Project", "FeeType.FeeGroup.Description");
			Welririx.Core.Data.Paging.DataSetPager result;
			Result found = builder.ExecuteSql(out result);
			groups = new System.Data.DataSet();
			groups.Tables.Add(result.Tables[0]);
			return found;
		}
		#endregion
	}

	/// <summary>
	/// FeeGroup collection.
	/// </summary>
	public class FeeGroupCollection : ComponentCollection<FeeGroup>, IFeeGroupCollection
	{
	}
	#endregion
}
