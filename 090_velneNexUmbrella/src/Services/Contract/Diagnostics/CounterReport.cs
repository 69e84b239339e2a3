/*
 * Report row: a counter name, details text and a main-thread ratio.
 */
using System;

namespace velneNex.Umbrella.Services.Contract.Diagnostics
{
	public class CounterReport
	{
		public String Name { get; set; }
		public String Details { get; set; }
		public Double MainThreadRatio { get; set; }
	}
}
