namespace velneNex.Umbrella.Concurrency
{
	public static class NamedSchedulerExtensions
	{
		/// <summary>
		/// The names from the outermost parent down, joined by dots; a parent without a name adds
		/// nothing.
		/// </summary>
		public static string GetFullName(this INamedScheduler scheduler)
		{
			var parent = scheduler.Parent == null ? null : scheduler.Parent.GetFullName();
			return string.IsNullOrEmpty(parent) ? scheduler.Name : parent + "." + scheduler.Name;
		}
	}
}
