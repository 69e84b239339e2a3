/// <summary>
/// Exposes a position as line and column numbers, plus public and system identifiers.
/// </summary>
public interface XmlSaxLocator
{
	int getColumnNumber();
	int getLineNumber();
	string getPublicId();
	string getSystemId();
}
