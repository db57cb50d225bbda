// Stand-in for the framework: the navigation bar of a view. Each item is a submit button that
// posts the name of its applet method in the field "__call".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	#region NavigationItem
	/// <summary>
	/// One button of a navigation bar.
	/// </summary>
	public class NavigationItem
	{
		public NavigationItem()
		{
			CausesValidation = true;
		}

		public string ID { get; set; }
		public string Text { get; set; }

		/// <summary>The applet method the button calls.</summary>
		public string Method { get; set; }

		/// <summary>The access item a user needs to see the button; 0 for none.</summary>
		public int ViewAccessId { get; set; }

		public bool Disabled { get; set; }

		/// <summary>True (the default) when the page's controls are validated before the method runs; false for Cancel and Close.</summary>
		public bool CausesValidation { get; set; }
	}
	#endregion

	#region NavigationBar
	/// <summary>
	/// A bar of buttons, declared as &lt;Items&gt;&lt;wx:NavigationItem .../&gt;&lt;/Items&gt;.
	/// </summary>
	[ParseChildren(true), PersistChildren(false)]
	public class NavigationBar : System.Web.UI.WebControls.Panel
	{
		private readonly List<NavigationItem> m_Items = new List<NavigationItem>();

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public List<NavigationItem> Items
		{
			get { return m_Items; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach (NavigationItem item in m_Items)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_" + item.ID);
				writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
				writer.AddAttribute(HtmlTextWriterAttribute.Name, "__call");
				writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Method);
				if (item.Disabled)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
				}
				writer.RenderBeginTag(HtmlTextWriterTag.Button);
				writer.WriteEncodedText(item.Text);
				writer.RenderEndTag();
			}
		}
	}
	#endregion
}
