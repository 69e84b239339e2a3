using System;

namespace DALVERO
{
    public interface IGetCurrentPointerMargin
    {
        /// <summary>
        /// Returns an untyped value, so callers must cast it.
        /// </summary>
        Object GetCurrentPointerMargin();
    }

    public enum TLocateNotification
    {
        EVERY_LOCATE,
        PERIODICALLY,
        ON_LOCATABLE,
        ON_LOCATABLE_NOTIFIED
    }

  
}
