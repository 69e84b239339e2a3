using System;

namespace Umbrella
{
	/// <summary>
	/// Marks a member that an obfuscator must leave as it is; it has no effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class ObfuscationAttribute : Attribute
	{
		public bool Exclude { get; set; }
	}
}
