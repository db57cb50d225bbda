using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// The first screens: each view of the module answers with its controls.
	/// </summary>
	public class ViewsTests
	{
		[Theory]
		[InlineData("ProjApplicationTypeData.aspx", "ebApplicationType,ebDescription,ebAPNoPrefix,ebEffectiveDate,ebExpireDate,ebExpireDateFormula,ebExpDateFormulaHidden,ddbDPDisplayLevel,ddlBillType,htmlcStdOpProc,gbStdOpProc,GroupBox1,cbAutoFill,cbUseEst,nbCreateProjApplType,nbCreateBldgApplType", null)]
		[InlineData("ProjContractorLicenseGroup.aspx", "EBDescription,EBAddOnConditionFormula,ebAddOnCondHidden,EBAddOnProcessState,EBEffectiveDate,EBExpireDate,HTMLCComments,GroupBox1,gLicenseGroupTypes,NBProjContractorLicenseGroup", "ProjectApplicationWorkflowApplet")]
		[InlineData("ProjContractorLicenseGroupAddOn.aspx", "EBDescription,EBAddOnConditionFormula,ebAddOnCondHidden,EBAddOnProcessState,EBEffectiveDate,EBExpireDate,HTMLCComments,GroupBox1,gLicenseGroupTypes,NBProjContractorLicenseGroupAddOn", "ProjectApplicationWorkflowApplet")]
		[InlineData("ProjApplicationEditDetails.aspx", "Groupbox2,ebDescription,ebConditionFormula,ClassName,ebOrderNo,ebProcessState,ebConditionFormulaKey,cbStartup,Path,ebEffectiveDate,ebExpireDate,bSelectPage,nbDetail", null)]
		[InlineData("ProjApplicationEditDetailsAddOn.aspx", "Groupbox2,ebDescription,ebConditionFormula,ClassName,ebOrderNo,ebProcessState,ebConditionFormulaKey,cbStartup,ebEffectiveDate,ebExpireDate,bSelectPage,nbDetail", null)]
		[InlineData("Applet.aspx?view=ProjStatusCodePopup.ascx", "SearchGridLayout1,ebCode,ebDesc,cbEffectiveOnly,gdSearch", null)]
		public void ViewAnswersWithItsControls(string url, string controls, string title)
		{
			Browser browser = new Browser().Get("/" + url);
			Assert.Equal(200, browser.Status);
			foreach (string id in controls.Split(','))
			{
				Assert.Matches("id=\"([^\"]*_)?" + id + "\"", browser.Html);
			}
			if (title != null)
			{
				Assert.Matches("<title>\\s*" + title + "\\s*</title>", browser.Html);
			}
		}
	}
}
