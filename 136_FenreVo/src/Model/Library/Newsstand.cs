/*
 * Plain data record for one newsstand's codes, display details and service links, with no logic of
 * its own; internal setters let only this assembly fill it, and the default flag is kept both as a
 * bool and as a string.
 */
using System;
using FenreVo.CrossPlatform;

namespace FenreVo.Model.Library
{
	public class Newsstand
	{
		public string IsoCode { get; internal set; }
		public string LexiconCode { get; internal set; }
		public string Id { get; internal set; }
		public bool IsDefault { get; internal set; }
		public string IsDefaultString { get; internal set; }
		public string CommerceURL { get; internal set; }
		public string DisplayName { get; internal set; }
		public string FlagPath { get; internal set; }
		public Uri RateAppURL { get; internal set; }
		public Uri ForgotPasswordURL { get; internal set; }
		public Uri FaqURL { get; internal set; }
		public Uri LegalURL { get; internal set; }
	}
}
