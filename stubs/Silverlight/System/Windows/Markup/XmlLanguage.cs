// Stands in for the phone's System.Windows.Markup.XmlLanguage (Silverlight): a language tag such as "en-US".
using System;

namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        private XmlLanguage(string ietfLanguageTag)
        {
            IetfLanguageTag = ietfLanguageTag;
        }

        public string IetfLanguageTag { get; private set; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            if (ietfLanguageTag == null) throw new ArgumentNullException("ietfLanguageTag");
            return new XmlLanguage(ietfLanguageTag);
        }

        public override bool Equals(object obj)
        {
            XmlLanguage other = obj as XmlLanguage;
            return other != null && string.Equals(other.IetfLanguageTag, IetfLanguageTag, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode() { return IetfLanguageTag.ToLowerInvariant().GetHashCode(); }

        public override string ToString() { return IetfLanguageTag; }
    }
}
