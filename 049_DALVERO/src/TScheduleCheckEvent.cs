/*
 * Location event from a schedule check, holding the landmark, the check id and a nearness flag.
 */
using System;

namespace DALVERO
{
    public class TScheduleCheckEvent : TLocationEvent
    {
       
    public long landmarkId;

   
    public String landmarkName;


    public long scheduleCheckId;

   
    public Boolean nearLandmark;
    }
}
