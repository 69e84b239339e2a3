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
          Unknown
    }

}
