// Stand-in for the framework's common CDR layer: its message codes and their texts.
using System.Collections.Generic;
using Welririx.Core;

namespace Welririx.CDR
{
	/// <summary>
	/// Codes of the CDR messages.
	/// </summary>
	public static class CDRMessages
	{
		/// <summary>The code a failed access id lookup answers with (CurrentUser.GetAccessId).</summary>
		public const int InspectionTypeAccessDescriptionNotFound = 2934002;
		public const int INVALID_COMP_COLL = 2935001;
		public const int EXC_ARGUMENT_EXCEPTION = 2935002;
		public const int COLUMN_ADD_ON_CONDITION_FORMULA_RULE = 1882;
		public const int EDITOR_ADD_ON_CONDITION_FORMULA_RULE = 1883;
		public const int EDITOR_ADD_ON_CONDITION_FORMULA_RULE_TITLE_ADD = 1884;
		public const int HSP_PROJECT_INSP_TYPE_DELETE_FAIL = 2935101;
		public const int HSP_PROJECT_INSP_TYPE_SEARCH_FAIL = 2935102;
		public const int HSP_FORMULAID_POPUP_MESSAGE = 2935103;
		public const int HSP_PROJECT_SELECT_ADDON_CONDITION = 2935104;
		public const int HSP_PROJECT_SELECT_ADDON_FAIL_EVENT = 2935105;
		public const int HSP_PROJECT_COUNT_SELECT_ADDON_EVENT = 2935106;

		/// <summary>A failure with a message code and its text.</summary>
		public static Result Get(int code, string text)
		{
			return new Result(code, ResultSeverity.Error, text);
		}
	}

	/// <summary>
	/// Texts of the CDR messages.
	/// </summary>
	public static class CDRMessage
	{
		private static readonly Dictionary<int, string> s_Texts = new Dictionary<int, string>
		{
			{ CDRMessages.HSP_PROJECT_INSP_TYPE_DELETE_FAIL, "The inspection type could not be deleted." },
			{ CDRMessages.HSP_PROJECT_INSP_TYPE_SEARCH_FAIL, "The inspection type could not be found." },
			{ CDRMessages.HSP_FORMULAID_POPUP_MESSAGE, "Formula Popup" },
			{ CDRMessages.HSP_PROJECT_SELECT_ADDON_CONDITION, "Select an add-on condition" },
			{ CDRMessages.HSP_PROJECT_SELECT_ADDON_FAIL_EVENT, "No add-on condition event was found." },
			{ CDRMessages.HSP_PROJECT_COUNT_SELECT_ADDON_EVENT, "add-on conditions" }
		};

		public static string GetMessageString(int code)
		{
			string text;
			return s_Texts.TryGetValue(code, out text) ? text : "Message " + code;
		}
	}
}
