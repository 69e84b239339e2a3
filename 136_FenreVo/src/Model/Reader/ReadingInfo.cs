/*
 * Records the last-read publication, issue and folio, which can be set only inside the assembly.
 */
namespace FenreVo.Model.Reader
{
    public class ReadingInfo
    {
        public string LastReadPubId { get; internal set; }
        public string LastReadIssueId { get; internal set; }
        public string LastReadFolio { get; internal set; }
    }
}
