// Stand-in for the framework's event registry: the handlers (formulas) a business object's
// events may run, kept as components in the data store. Key 1 is the blank handler.
using Welririx.Core.Business;

namespace Welririx.Core
{
	public interface IEventHandler : IComponent
	{
		int HandlerKey { get; set; }
		string HandlerDisplayName { get; set; }
	}

	/// <summary>
	/// A handler of an event: a formula the module's objects refer to.
	/// </summary>
	[Table("EVENTHANDLER", Key = "HandlerKey")]
	public class EventHandler : Component, IEventHandler
	{
		public int HandlerKey { get; set; }
		public string HandlerDisplayName { get; set; }
	}
}
