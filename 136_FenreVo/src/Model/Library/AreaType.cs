namespace FenreVo.Model.Library
{
    /// <summary>
    /// Unknown is last, so a default value means Folio rather than Unknown.
    /// </summary>
    public enum AreaType : int
    {
          Folio,
          Html,
          Video,
          Audio,
          Link,
          Unknown,
          // an area that opens another page of the issue (a folio link)
          Page = Folio
    }

}
