/*
 * Writes every event the bootstrapper application raises to the log, together with the event's
 * name and the property values of its arguments. The constructor checks both dependencies and at
 * once subscribes one shared handler to each event found by reflection on the application object,
 * so logging starts as soon as the object exists. For each event the handler finds the raised
 * event's name by walking the call stack, turns the argument's properties into "name: value" pairs
 * and writes one info entry.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class BurnEventsLogger
	{
		private const string LOG_ENTRY_PREFIX = "BURN-EVENT -> ";

		private readonly BurnContext _context;
		private readonly ILogger _logger;

		public BurnEventsLogger(BurnContext context, ILogger logger)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}
			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}

			_context = context;
			_logger = logger;

			HandleAllEvents();
		}

		private void HandleAllEvents()
		{
			// LogMethod takes (object, EventArgs), so delegate contravariance lets it bind to
			// every EventHandler<T> whose argument type derives from EventArgs.
			var handleMethod = GetType().GetMethod(nameof(LogMethod), BindingFlags.NonPublic | BindingFlags.Instance);

			foreach (EventInfo ev in _context.BA.GetType().GetEvents())
			{
				Delegate handler = Delegate.CreateDelegate(ev.EventHandlerType, this, handleMethod);
				ev.AddEventHandler(_context.BA, handler);
			}
		}

		private void LogMethod(object sender, EventArgs e)
		{
			// Skip current method and next method (the prev. is invoker)
			string fromMethod = GetCurrentMethod(2);
			var properties = GetPropertiesWithValues(e);
			string propertiesString = string.Join(" | ", properties.Select(p => $"{p.Key}: {p.Value}"));
			string logMessage = $"{fromMethod} (Parameter: {propertiesString})";

			_logger.WriteEntry(LogEntryType.Info, LOG_ENTRY_PREFIX + logMessage);
		}

		/// <summary>
		/// Inlining would remove stack frames and shift the fixed frame offset the caller passes
		/// in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetCurrentMethod(int level)
		{
			// Frame 0 is this method and frame 1 is LogMethod, so level 2 is the raising method;
			// frames named "Invoke" (the delegate call) are skipped until a real method name
			// appears.
			string name = "";

			var stackTrace = new StackTrace();
			do
			{
				name = stackTrace.GetFrame(level).GetMethod().Name;
				level++;
			} while (name == "Invoke");

			return name;
		}

		private static Dictionary<string, string> GetPropertiesWithValues(object obj)
		{
			// A null value becomes an empty string, and a string collection is joined, so ["a",
			// "b"] is logged as "a # b".
			var dict = new Dictionary<string, string>();

			foreach (var prop in obj.GetType().GetProperties())
			{
				string name = prop.Name;
				object value = prop.GetValue(obj);
				if (value == null) { value = ""; }
				else if (value is System.Collections.ObjectModel.ReadOnlyCollection<string>) 
				{
					value = string.Join(" # ", (System.Collections.ObjectModel.ReadOnlyCollection<string>)value);
				}

				dict.Add(name, value.ToString());
			}

			return dict;
		}
	}
}
