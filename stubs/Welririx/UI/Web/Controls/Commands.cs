// Stand-in for the framework: commands an applet queues with Page.AddCommand. The page applies
// them when it renders: each changes controls of the view or writes into the message area.
using System;
using System.Web;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A command to the view.
	/// </summary>
	public abstract class Command
	{
		/// <summary>Applies the command to the page; returns the HTML it adds to the message area.</summary>
		public abstract string Apply(Page page, VisualApplet applet);
	}

	/// <summary>
	/// Enables or disables a navigation bar button; the setting stays until changed.
	/// </summary>
	public class CmdSetInternalButtonDisabled : Command
	{
		public CmdSetInternalButtonDisabled(string buttonId, bool disabled)
		{
			ButtonId = buttonId;
			Disabled = disabled;
		}

		public string ButtonId { get; private set; }
		public bool Disabled { get; private set; }

		public override string Apply(Page page, VisualApplet applet)
		{
			applet.DisabledButtons[ButtonId] = Disabled;
			return "";
		}
	}

	/// <summary>
	/// Puts the focus on a control.
	/// </summary>
	public class CmdSetFocus : Command
	{
		public CmdSetFocus(string controlId)
		{
			ControlId = controlId;
		}

		public string ControlId { get; private set; }

		public override string Apply(Page page, VisualApplet applet)
		{
			System.Web.UI.Control control = applet.FindControl(ControlId);
			if (control != null)
			{
				control.Focus();
			}
			return "";
		}
	}

	/// <summary>
	/// A message, or a question whose answer (the button's name) goes to a delegate.
	/// </summary>
	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType
		{
			Information,
			Warning,
			Error,
			QuestionYesNo,
			YesNo = QuestionYesNo
		}

		public enum MessageBoxButton
		{
			OK,
			Cancel,
			Yes,
			No
		}

		public CmdShowMessageBox(string text, MessageBoxType type, MessageBoxButton[] buttons)
		{
			Text = text;
			Type = type;
			Buttons = buttons ?? new MessageBoxButton[0];
		}

		public string Text { get; private set; }
		public MessageBoxType Type { get; private set; }
		public MessageBoxButton[] Buttons { get; private set; }

		public override string Apply(Page page, VisualApplet applet)
		{
			string html = "<div class=\"message " + Type + "\">" + HttpUtility.HtmlEncode(Text).Replace("\n", "<br/>");
			// A Yes/No box always offers both answers; the buttons given name its default.
			foreach (MessageBoxButton button in Type == MessageBoxType.QuestionYesNo ? new[] { MessageBoxButton.Yes, MessageBoxButton.No } : Buttons)
			{
				html += " <button type=\"submit\" name=\"__answer\" value=\"" + button + "\">" + button + "</button>";
			}
			return html + "</div>";
		}
	}

	/// <summary>
	/// The swap of a container's view (SwapView has already made it).
	/// </summary>
	public class CmdSwapView : Command
	{
		public override string Apply(Page page, VisualApplet applet)
		{
			return "";
		}
	}

	/// <summary>
	/// Removes the item with a text from a drop-down box, on this and later renders of the applet's views.
	/// </summary>
	public class CmdRemoveDropDownSelection : Command
	{
		public CmdRemoveDropDownSelection(string controlId, string text)
		{
			ControlId = controlId;
			Text = text;
		}

		public string ControlId { get; private set; }
		public string Text { get; private set; }

		public override string Apply(Page page, VisualApplet applet)
		{
			if (!applet.RemovedItems.ContainsKey(ControlId))
			{
				applet.RemovedItems[ControlId] = new System.Collections.Generic.List<string>();
			}
			if (!applet.RemovedItems[ControlId].Contains(Text))
			{
				applet.RemovedItems[ControlId].Add(Text);
			}
			return "";
		}
	}
}
