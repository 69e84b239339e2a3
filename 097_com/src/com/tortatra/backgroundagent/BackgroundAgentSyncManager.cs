/*
 * Defines only constants: integer codes naming what started a background sync, and string markers
 * for the schedule and SAN initiators.
 */
using System;

namespace com.tortatra.backgroundagent
{
  public  class BackgroundAgentSyncManager
    {
      private const String TAG = "BackgroundAgentSyncManager - " ; 
        //Constant

      
      public const int BACKGROUND_AGENT_SYNC_MANAGER_SOURCE_NONE        = 0;
      public const int BACKGROUND_AGENT_SYNC_MANAGER_SOURCE_SAN         = 1;
      public const int BACKGROUND_AGENT_SYNC_MANAGER_SOURCE_SCHEDULE    = 2;
      /// <summary>
      /// Equals the highest source code above, so valid codes run 0 to 2.
      /// </summary>
      public const int BACKGROUND_AGENT_SYNC_MANAGER_SOURCES_MAX_INDEX  = 2;
      
      public const string INITIATED_SCHEDULE           = "FromReminder";
      public const string INITIATED_SAN                = "FromSAN";
      private const string BACKGROUND_AGENT_TILE_SYNC  = "tileSync";
    }
}
