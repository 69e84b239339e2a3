/*
 * Tracks which named scheduler the current code runs under, as a stack of contexts held in the
 * static _stack source. Creating a context pushes it and Dispose pops the top, so contexts must be
 * disposed in reverse order of creation. Current peeks the top, or gives null when the stack is
 * empty. Origin links a context to an earlier one, and ToString walks that chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Patterns.Sources;
using System.Diagnostics;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public class SchedulerContext : IDisposable
	{
		private static readonly ThreadLocalSource<Stack<SchedulerContext>> _stack = new ThreadLocalSource<Stack<SchedulerContext>>();

		public SchedulerContext(SchedulerContext origin, INamedScheduler scheduler, StackTrace callstack = null)
		{
			this.Origin = origin;
			this.Scheduler = scheduler;
			this.CallStack = (callstack == null) ? null : callstack.ToString();
			
			CheckStack();
			_stack.Value.Push(this);
		}

		public static SchedulerContext Current
		{
			get
			{
				CheckStack();

				if (!_stack.Value.Any())
				{
					return null;
				}
				else
				{
					return _stack.Value.Peek();
				}
			}
		}

		static void CheckStack()
		{
			// Creates the stack lazily, when the source has no value yet.
			if ((object)_stack.Value == null)
			{
				_stack.Value = new Stack<SchedulerContext>();
			}
		}

		public INamedScheduler Scheduler { get; private set; }
		public SchedulerContext Origin { get; private set; }
		public string CallStack { get; private set; }

		public void Dispose()
		{
			_stack.Value.Pop();
		}

		public override string ToString()
		{
			if (this.Origin == null)
			{
				return "[" + this.Scheduler.GetFullName() + "]";
			}
			else
			{
				// Example: an origin on scheduler A and this context on B give "[A]=>[B]"; deeper
				// chains recurse through Origin.ToString.
				return this.Origin + "=>[" + this.Scheduler.GetFullName() + "]";
			}
		}
	}
}
