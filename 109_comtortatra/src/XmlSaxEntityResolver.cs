/// <summary>
/// Resolves an entity's public and system identifiers to an XmlSourceSupport.
/// </summary>
public interface XmlSaxEntityResolver
{
	XmlSourceSupport resolveEntity(string publicId, string systemId);
}
