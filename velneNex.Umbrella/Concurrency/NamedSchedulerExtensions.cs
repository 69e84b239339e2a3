namespace velneNex.Umbrella.Concurrency
{
	public static class NamedSchedulerExtensions
	{
		/// <summary>
		/// The names from the outermost parent down, joined by dots.
		/// </summary>
		public static string GetFullName(this INamedScheduler scheduler)
		{
			return scheduler.Parent == null ? scheduler.Name : scheduler.Parent.GetFullName() + "." + scheduler.Name;
		}
	}
}
