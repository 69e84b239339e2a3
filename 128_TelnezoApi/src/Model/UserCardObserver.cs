/*
 * Two observers, other as zero and self as one; SELF and Self alias self.
 */
namespace Telnezo.Api.Model
{
    public enum UserCardObserver
    {
        other,
        self,
        SELF = self,
        Self = self,
    }
}
