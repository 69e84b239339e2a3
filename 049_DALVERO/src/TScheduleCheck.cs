/*
 * Schedule rule tying an asset to a landmark, days and a time. It inherits the alert settings of
 * TAlert and has a helper that copies one rule's values into another.
 */
using System;
using System.Collections.Generic;

namespace DALVERO
{
    public class TScheduleCheck : TAlert
    {
   public long assetId;

    public long landmarkId;

    public List<String> daysToFire;

    public int timeToFire;

    public String direction;

        /// <summary>
        /// Does nothing if either side is null. Otherwise it overwrites every field of desCheck
        /// except class_, and gives desCheck a new daysToFire list so later edits to one rule's
        /// days do not reach the other.
        /// </summary>
        public static void MargeScheduleCheck(TScheduleCheck sourCheck , TScheduleCheck desCheck) {

           

			if (sourCheck == null || desCheck == null) {
				return;
			}

			desCheck.assetId = sourCheck.assetId;
			desCheck.landmarkId = sourCheck.landmarkId;
			desCheck.daysToFire = new List<string>(sourCheck.daysToFire);
			desCheck.timeToFire = sourCheck.timeToFire;
			desCheck.direction = sourCheck.direction;
			desCheck.id = sourCheck.id;
			desCheck.notifyParentViaEmail = sourCheck.notifyParentViaEmail;
			desCheck.notifyParentViaSMS = sourCheck.notifyParentViaSMS;
			desCheck.notifyThirdPartyViaEmail = sourCheck.notifyThirdPartyViaEmail;
			desCheck.thirdPartyEmail = sourCheck.thirdPartyEmail;
			desCheck.timezone = sourCheck.timezone;

		}
    }
}
