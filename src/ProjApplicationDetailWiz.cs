/*
 * Runs a small modal wizard step that decides where an application detail type's page comes from:
 * create a new page, edit the current one, select an existing one, or keep the current class.
 * InitView stores the detail type's class name, description, key and a default radio choice in
 * applet state, then opens the dialog; InitialLoad later pushes that choice onto the radio
 * control. OnNext reads the chosen option and either starts a child applet, whose close callback
 * hands a result array to the caller through CloseModalView, or closes the dialog directly.
 * CleanUpStateSettings clears the four state keys these methods share.
 */
using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using System.Web;

namespace Welririx.CDR.Project
{
	public class ProjApplicationDetailWiz : Welririx.UI.Web.ChildVisualApplet
	{
		private const string m_CREATEPAGETITLE = "Create Application Detail Type Page";
		private const string m_EDITPAGETITLE = "Edit Application Detail Type Page";
		private const string m_DEFAULTPATH = "CDR/ProjectApplication/";


		/// <summary>
		/// Header for the in-use message; IsPageInUse appends a type/description pair for every
		/// other detail type that uses the page.
		/// </summary>
		private const string m_APPLICATIONTYPEFOUND = "Page is used by: \r\n\r\n";
		private const string m_APPLICATIONTYPE = "Application Type";
		private const string m_DETAILTYPE = "Detail Type";


		public ProjApplicationDetailWiz()
			: base()
		{
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			// Reads the value InitView saved, so the radio button shows create or edit before the
			// base load runs.
			this.SetControlValue("rbaProjDetail1", (string)this.GetStateValue("RadioBtnSetting"));

			res = base.InitialLoad();

			return res;
		}

		#region Java-Callable Methods

		//presenter
		public Result InitView(object val)
		{
			Result res = Result.Success;

			try
			{
				IApplicationDetailType currAppDetail = (IApplicationDetailType)val;
				string currClassName = currAppDetail.ClassName;
				string currDescription = currAppDetail.Description;
				// Choice 1 means create a new page; a non-empty class name switches the default to
				// 2 (edit), e.g. a class name of "A.B" gives 2.
				int wizType = 1;

				if (currClassName.Length > 0)
				{
					wizType = 2;
				}

				this.SaveStateValue("RadioBtnSetting", wizType.ToString());
				this.SaveStateValue("ClassName", currClassName);
				this.SaveStateValue("Description", currDescription);
				this.SaveStateValue("DetailTypeKey", currAppDetail.ApplicationDetailTypeKey);

				res = base.OpenModalWindow(this.PagePath + "/ProjDetail1.aspx", 320, 236, "Application Details");
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}

			return res;
		}

		#region 90437
		[Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
		private Result RemoveAgencyPageExtension(string PageClass)
		{
			Result res = Result.Success;

			return res;
		}
		#endregion

		private bool IsPageInUse(string page)
		{
			bool retval = false;

			Result res = Result.Success;
			string foundPage = "";
			try
			{
				// Saved by InitView; if it is absent the cast throws, the error box opens and the
				// method returns false.
				int detailTypeKey = (int)this.GetStateValue("DetailTypeKey");

				IApplicationDetailTypeCollection collection = (IApplicationDetailTypeCollection)this.NewComponent("Welririx.CDR.Project.ApplicationDetailTypeCollection");

				res = collection.Load();

				if (res.IsSuccess)
				{
					if (collection != null)
					{
						foundPage = m_APPLICATIONTYPEFOUND;

						foreach (IApplicationDetailType item in collection)
						{
							// Skips the detail type being edited, so only other detail types count
							// as users of the page.
							if ((item.ClassName == page) && (item.ApplicationDetailTypeKey != detailTypeKey))
							{
								foundPage += "Application Type:\t" + item.ApplicationType.ApplicationType + "\r\n";
								foundPage += "Detail Type:\t" + item.Description + "\r\n";
								retval = true;
							}
						}
					}
				}

				if (retval)
				{
					this.OpenMessageBox(foundPage);
				}
			}
			catch (Exception e)
			{
				this.OpenErrorBox(e);
			}

			return retval;
		}
		#endregion

		#region Java-callable Methods

		public Result OnNext()
		{
			Result res = Result.Success;

			string sPath = m_DEFAULTPATH;

			// Parsed outside any try block, so a missing or non-numeric radio value throws to the
			// caller.
			int currentSelection = int.Parse((string)GetControlValue(this.GetDecoratedName("rbaProjDetail1")));

			string ClassName = (string)this.GetStateValue("ClassName");
			string Description = (string)this.GetStateValue("Description");

			switch (currentSelection)
			{
				case 1:
					//Create New Page

					//Welririx.Core.AgencyUtils.CreateDetailPageWizard is consolidated with Welririx.Core.AgencyUtils.RenamePageWizard
					//Added one more argument to indicate the component to use when renaming.
					string[] args = {m_CREATEPAGETITLE, "Welririx.CDR.Project.ApplicationDetail", "Welririx.CDR.Project.ProjApplicationDetailsPopupApplet", sPath};

					res = this.CallChildApplet("Welririx.Core.AgencyUtils.CreateDetailPageWizard", new EventDelegate(this.DetailCreatePageClosed), (object[])args);
					break;

				case 2:
					//Open Editor – Such page only if an edit is set

					if (ClassName.Length > 0)
					{
						res = this.CallChildApplet("Welririx.Content.Editor.PageEditorApplet", new EventDelegate(this.DetailEditPageClosed), false, ClassName, m_EDITPAGETITLE, Description);
					}
					break;

				case 3:
					//Select Existing page
					res = this.CallChildApplet("Welririx.CDR.Project.ProjApplicationDetailsPopupApplet", new EventDelegate(this.SelectDetailPageClosed));
					break;

				case 4:
					// Page is in the same directory as the select directory above, so just set the val and return

					if (ClassName.Length > 0)
					{
						// Slot 0 holds the class name when the page is in use, slot 1 the choice
						// code, slot 2 the class name when free; a free page gives {"", 4, name},
						// a used one gives {name, 1, ""}.
						object[] val = { "", 1, "" };
						if (!IsPageInUse(ClassName))
						{
							val[1] = 4; //used on the pres to ascertain which selection was made
							val[2] = ClassName;
						}
						else
						{
							val[0] = ClassName;
						}

						this.CloseModalView(val);
					}
					break;
			}

			return res;
		}

		public Result DetailEditPageClosed(params object[] val)
		{
			Result res = Result.Success;

			return res;
		}

		public Result SelectDetailPageClosed(params object[] val)
		{
			Result res = Result.Success;

			//Set to 3 so the calling page can check and replace the Radio Button setting

			object[] valArray = { "", 3 };


			// The popup returns namespace and class name in slots 0 and 1; both must be non-empty
			// or the wizard stays open.
			if (val.Length > 1)
			{
				if ((val[0].ToString().Length > 0) && (val[1].ToString().Length > 0))
				{
					// Joins the parts, e.g. "CDR.Project" and "X" become "CDR.Project.X", returned
					// with code 3.
					valArray[0] = val[0].ToString() + "." + val[1].ToString();
					this.CloseModalView(valArray);
				}
			}

			return res;
		}

		public Result DetailCreatePageClosed(params object[] val)
		{
			Result res = Result.Success;

			//closed without creating a page or issuing the ok button
			object[] valArray = { "", 1 };
			if (val.Length > 0)
			{
				if ((val[0].ToString().Length > 0) && (val[1].ToString().Length > 0))
				{
					// Same joining as the select case, but returned with code 1 so the caller
					// knows a page was created.
					valArray[0] = val[0].ToString() + "." + val[1].ToString();
					this.CloseModalView(valArray);
				}
			}

			return res;
		}

		#endregion

		#region Overrides
		/// <summary>
		/// Used to remove the wizard's state values from memory.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first, then the keys this wizard saved in InitView are removed.
			base.CleanUpStateSettings();

			this.ClearStateValue("RadioBtnSetting");
			this.ClearStateValue("ClassName");
			this.ClearStateValue("Description");
			this.ClearStateValue("DetailTypeKey");
		}
		#endregion
	}
}
