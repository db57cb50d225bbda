// Stand-in for the framework's event registry: the events of the business objects and the
// handlers (formulas) each may run, kept as components in the data store. Key 1 is the blank
// handler.
using Welririx.Core.Business;

namespace Welririx.Core
{
	public interface IEventHandler : IComponent
	{
		int HandlerKey { get; set; }
		string HandlerDisplayName { get; set; }
	}

	public interface IEventHandlerCollection : IComponentCollection
	{
	}

	public interface IWelririxEvent : IComponent
	{
		string ProductFamilyName { get; set; }
		string BusinessObjectName { get; set; }
		string Name { get; set; }
		IEventHandlerCollection AssociatedEvents { get; }
	}

	/// <summary>
	/// A handler of an event: a formula the module's objects refer to.
	/// </summary>
	[Table("EVENTHANDLER", Key = "HandlerKey")]
	public class EventHandler : Component, IEventHandler
	{
		public int HandlerKey { get; set; }
		public string HandlerDisplayName { get; set; }

		/// <summary>The event the handler answers; 0 for the blank handler.</summary>
		public int EventKey { get; set; }
	}

	/// <summary>
	/// Handlers; filtered by event when EventKey is set.
	/// </summary>
	public class EventHandlerCollection : ComponentCollection<EventHandler>, IEventHandlerCollection
	{
		public int EventKey { get; set; }
	}

	/// <summary>
	/// An event of a business object ("Family", "Object", "Name"); its handlers are the formulas offered for it.
	/// </summary>
	[Table("WELRIRIXEVENT", Key = "EventKey", Id = "ProductFamilyName,BusinessObjectName,Name")]
	public class WelririxEvent : Component, IWelririxEvent
	{
		public int EventKey { get; set; }
		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string Name { get; set; }

		[Children("EventKey")]
		public IEventHandlerCollection AssociatedEvents
		{
			get { return Children<IEventHandlerCollection>(); }
		}
	}
}
