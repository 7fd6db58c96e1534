/*
 * Walks a tree depth-first in pre-order with an explicit stack instead of recursion, yielding the
 * root first; children are pushed in reverse so they come out in their original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class EnumerableExtensions
	{
		public static IEnumerable<T> Flatten<T>(
			this T source,
			Func<T, IEnumerable<T>> selector)
		{
			var stack = new Stack<T>();

			stack.Push(source);

			while (stack.Count > 0)
			{
				var current = stack.Pop();

				yield return current;

				foreach (var element in selector(current).Reverse())
				{
					stack.Push(element);
				}
			}
		}
	}
}
