using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF
{
	public static class DispatcherHelper
	{
		#region methods
		/// <summary>
		/// Utility method for forced dispatcher priority refreshing GUI.
		/// </summary>
		/// <param name="loopCondition">ping GUI while this function is true or if null - not optional</param>
		/// <param name="minDispatcherPriority">Dispatcher.Invoke min priority</param>
		public static void DispatcherLoop(Func<bool> loopCondition, DispatcherPriority minDispatcherPriority, Action afterDoEvents = null)
		{
			// A null condition never ends the loop, so it runs until an exception leaves it.
			while (loopCondition == null || loopCondition())
			{
				// Sleeping one millisecond keeps the loop from spinning the CPU between pumps.
				Thread.Sleep(1);

				//GET WORK DONE
				DoDispatcherEvents(minDispatcherPriority);

				afterDoEvents?.Invoke();
			}
		}
		public static void DoDispatcherEvents(DispatcherPriority minDispatcherPriority)
		{
			// Invoking an empty action at this priority lets queued work of higher priority run
			// first.
			Application.Current.Dispatcher.Invoke(() => { }, minDispatcherPriority);
		}
		#endregion
	}
}
