// Stand-in for the framework: the plain input controls the module's views declare. Each derives
// from the System.Web control it stands for, so that System.Web renders it; Bind names the
// component property ("CompListId.Property.Path") the request cycle copies to and from.
using System;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	#region Binding
	/// <summary>
	/// A control whose value the request cycle copies to and from a component property.
	/// </summary>
	public interface IBoundControl
	{
		/// <summary>"CompListId.Property.Path", or empty when the control is not bound.</summary>
		string Bind { get; set; }

		/// <summary>The control's value as the applet sees it.</summary>
		object Value { get; set; }
	}
	#endregion

	#region EditBox
	/// <summary>
	/// A text box.
	/// </summary>
	public class EditBox : System.Web.UI.WebControls.TextBox, IBoundControl
	{
		public string Bind { get; set; }

		/// <summary>Marks a value the page's validation requires.</summary>
		public bool Required { get; set; }

		/// <summary>The component a lookup of the box searches.</summary>
		public string Moniker { get; set; }

		/// <summary>The applet method a change of the box's text calls (its change posts the form with it as __call).</summary>
		public string ChangeMethod { get; set; }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(ChangeMethod))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Onchange, "var h=document.createElement('input');h.type='hidden';h.name='__call';h.value='" + ChangeMethod + "';this.form.appendChild(h);this.form.submit();");
			}
			base.AddAttributesToRender(writer);
		}

		public object Value
		{
			get { return Text; }
			set { Text = Grid.FormatCell(value); }
		}
	}
	#endregion

	#region HTMLComments
	/// <summary>
	/// A multi-line text editor for longer comments.
	/// </summary>
	public class HTMLComments : EditBox
	{
		public HTMLComments()
		{
			TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
		}

		/// <summary>Renders without indentation, which would become part of the text.</summary>
		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(new HtmlTextWriter(writer.InnerWriter));
		}
	}
	#endregion

	#region CheckBox
	/// <summary>
	/// A check box; its value is a bool.
	/// </summary>
	public class CheckBox : System.Web.UI.WebControls.CheckBox, IBoundControl
	{
		public string Bind { get; set; }

		public object Value
		{
			get { return Checked; }
			set { Checked = value is bool ? (bool)value : (value is string && ((string)value == "Y" || (string)value == "true")); }
		}
	}
	#endregion

	#region DropDownBox
	/// <summary>
	/// An item of a drop-down box.
	/// </summary>
	public class DropDownItem
	{
		public string ID { get; set; }
		public string Text { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// A drop-down list; its value is the selected item's value.
	/// </summary>
	public class DropDownBox : System.Web.UI.WebControls.DropDownList, IBoundControl
	{
		public string Bind { get; set; }

		public object Value
		{
			get { return SelectedValue; }
			set
			{
				string text = value == null ? "" : (value is Enum && Items.FindByValue(value.ToString()) == null ? ((int)value).ToString() : Convert.ToString(value));
				if (Items.FindByValue(text) == null)
				{
					Items.Add(new System.Web.UI.WebControls.ListItem(text, text));
				}
				SelectedValue = text;
			}
		}

		/// <summary>Adds an item to the list.</summary>
		public void AddItem(DropDownItem item)
		{
			Items.Add(new System.Web.UI.WebControls.ListItem(item.Text, item.Value));
		}
	}
	#endregion

	#region RadioButtonArray
	/// <summary>
	/// A set of radio buttons, declared with &lt;asp:ListItem Value=".." Text=".."/&gt;; its value is the checked button's value.
	/// </summary>
	public class RadioButtonArray : System.Web.UI.WebControls.RadioButtonList, IBoundControl
	{
		public string Bind { get; set; }

		public object Value
		{
			get { return SelectedValue; }
			set
			{
				System.Web.UI.WebControls.ListItem item = Items.FindByValue(Convert.ToString(value));
				ClearSelection();
				if (item != null)
				{
					item.Selected = true;
				}
			}
		}
	}
	#endregion

	#region Button, GroupBox, SearchGridLayout
	/// <summary>
	/// A push button; clicking it posts the name of the applet method in CallMethod. A button of a form (a lookup, a
	/// Show) posts without validating the page unless CausesValidation is set.
	/// </summary>
	public class Button : System.Web.UI.WebControls.Button
	{
		public Button()
		{
			CausesValidation = false;
		}

		/// <summary>The applet method the button calls.</summary>
		public string CallMethod { get; set; }

		/// <summary>The id of the control the button acts for (a popup answers into it); posted as __source.</summary>
		public string SourceControl { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(CallMethod))
			{
				base.Render(writer);
				return;
			}
			if (!string.IsNullOrEmpty(SourceControl))
			{
				Control source = NamingContainer.FindControl(SourceControl);
				writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "var h=document.createElement('input');h.type='hidden';h.name='__source';h.value='" + (source == null ? SourceControl : source.ClientID) + "';this.form.appendChild(h);");
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
			writer.AddAttribute(HtmlTextWriterAttribute.Name, "__call");
			writer.AddAttribute(HtmlTextWriterAttribute.Value, CallMethod);
			writer.RenderBeginTag(HtmlTextWriterTag.Button);
			writer.WriteEncodedText(Text);
			writer.RenderEndTag();
		}
	}

	/// <summary>
	/// A titled frame around other controls.
	/// </summary>
	public class GroupBox : System.Web.UI.WebControls.Panel
	{
		public string Text
		{
			get { return GroupingText; }
			set { GroupingText = value; }
		}
	}

	/// <summary>
	/// The frame of a search popup: its search fields and result grid.
	/// </summary>
	public class SearchGridLayout : System.Web.UI.WebControls.Panel
	{
		public SearchGridLayout()
		{
			Application = "CDR.Project";
		}

		/// <summary>The application whose objects the search fields' paths name.</summary>
		public string Application { get; set; }
	}
	#endregion
}
