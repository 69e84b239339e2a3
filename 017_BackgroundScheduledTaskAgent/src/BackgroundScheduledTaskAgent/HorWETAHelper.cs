/*
 * Fetches a travel-time estimate from a given position to one saved place and returns it as a
 * task. GetETAData packs both coordinates and the route options into a protobuf ETA request. It
 * hands that request to an HttpBgETARequest and bridges the request's Responsed and Failed events
 * to a TaskCompletionSource. ParseETAData unwraps the framed reply and fills the shared Result
 * object, which is the value the task completes with. GetHorWETAAsync builds a fresh helper for
 * each call, so two lookups never write into the same Result.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Microsoft.Phone.Scheduler;

using Alrovia.Foundation.IO;
using Alrovia.Service;

namespace BackgroundScheduledTaskAgent
{
    /// <summary>
    /// This is the class used to check HomeOrWorkETA
    /// </summary>
    public class HorWETAHelper
    {
        /// <summary>
        /// Action id written into the request frame; ParseETAData accepts a reply only when its
        /// frame carries this same id.
        /// </summary>
        public const string actionEta = "GET_ETA";
        public const int GET_ETA_ID = 114;

        public HomeOrWorkETAResult Result { get; set; }

        public HorWETAHelper()
        {
            // A new result starts with IsSuccessful false, so any reply that ParseETAData does not
            // recognise completes the task as unsuccessful.
            Result = new HomeOrWorkETAResult();
        }
       
        public Task<HomeOrWorkETAResult> GetETAData(Alrovia.Foundation.Primitives.POI horWAddress, BackgroundETAParameters etaParams, double lat, double longit)
        {
            // Create a task completion source
            TaskCompletionSource<HomeOrWorkETAResult> etaTaskSource = new TaskCompletionSource<HomeOrWorkETAResult>();

            com.alrovia.framework.protocol.ProtoETAReq protoEtaReq = new com.alrovia.framework.protocol.ProtoETAReq();
            protoEtaReq.avoidSetting = etaParams.AvoidSetting;
            

            com.alrovia.framework.protocol.ProtoETAReqItem protoEtaReqItem = new com.alrovia.framework.protocol.ProtoETAReqItem();
            protoEtaReqItem.originLat = Alrovia.Foundation.Locationing.BasicGeoMath.ConvertCoordinate2Int(lat);
            protoEtaReqItem.originLon = Alrovia.Foundation.Locationing.BasicGeoMath.ConvertCoordinate2Int(longit);

            protoEtaReqItem.destLat = Alrovia.Foundation.Locationing.BasicGeoMath.ConvertCoordinate2Int(horWAddress.Address.Location.Latitude);
            protoEtaReqItem.destLon = Alrovia.Foundation.Locationing.BasicGeoMath.ConvertCoordinate2Int(horWAddress.Address.Location.Longitude);
            int routeStyle = 0;
            // TryParse leaves 0 when RouteStyle is null or not a number, e.g. "2" gives 2 but
            // "fast" gives 0.
            int.TryParse(etaParams.RouteStyle, out routeStyle);
            protoEtaReqItem.routeStyle = routeStyle;

            protoEtaReq.etaReqItems.Add(protoEtaReqItem);

            HttpBgETARequest request = new HttpBgETARequest();

            MemoryStream ms = new MemoryStream();
            ProtoBuf.Serializer.Serialize<com.alrovia.framework.protocol.ProtoETAReq>(ms, protoEtaReq);
            // Context holds only the bare ETA request here; HttpBgETARequest.Send later puts the
            // user profile frame in front and wraps this body with the action id.
            request.Context = DataUtil.ExtractContentFromStream(ms);

            request.ActionID = actionEta;
            request.RequestID = GET_ETA_ID;
            request.RequestUri = new Uri(etaParams.ETAServiceUri, UriKind.RelativeOrAbsolute);

            // Both handlers check that the sender carries the request id set above before touching
            // Result.
            request.Responsed += (sender, e) =>
            {
                HttpBgETARequest req = sender as HttpBgETARequest;
                if (req != null && req.RequestID == request.RequestID)
                {

                    // use result in e   http response
                    ParseETAData(e.Result);

                    etaTaskSource.TrySetResult(this.Result);
                }
            };

            request.Failed += (sender, e) =>
            {
                HttpBgETARequest req = sender as HttpBgETARequest;
                if (req != null && req.RequestID == request.RequestID)
                {
                    Result.IsSuccessful = false;
                    Result.Error = e.Error;
                    etaTaskSource.TrySetResult(this.Result);
                }
            };

            request.Send();
            // The task completes only from one of the two handlers; TrySetResult keeps a second
            // signal from throwing.
            return etaTaskSource.Task;
        }

        /// <summary>
        /// Parses the ETA data and sets the ETA and delay of the result
        /// </summary>
        private void ParseETAData(byte[] result)
        {
            if (result != null && result.Length > 0)
            {
                int offset = 0;
                // The reply is a length-prefixed action id followed by a length-prefixed protobuf
                // payload; both reads advance offset, so the payload read must come second.
                string actionId = ProtoBufUtility.GetActionId(result, ref offset);

                byte[] tempContext = ProtoBufUtility.GetProtoData(result, ref offset);
                if (actionId == actionEta)
                {
                    if (tempContext != null && tempContext.Length > 0)
                    {
                        // get response
                        MemoryStream memStream = new MemoryStream(tempContext);
                        com.alrovia.framework.protocol.ProtoETAResp protoEtaResp = ProtoBuf.Serializer.Deserialize<com.alrovia.framework.protocol.ProtoETAResp>(memStream);
                        if (protoEtaResp != null)
                        {
                            // A non-zero status marks a failure reported by the server and leaves
                            // IsSuccessful false.
                            if (protoEtaResp.status != 0)
                            {
                                if (Result.Error != null)
                                {
                                    Result.Error.Message = protoEtaResp.errorMessage;
                                }
                                Result.IsSuccessful = false;
                            }
                            else
                            {
                                if (protoEtaResp.etaResults.Count > 0)
                                {
                                    Result.EtaTime = protoEtaResp.etaResults[0].dynamicEta;
                                    // Only the first result item is used, and delay is dynamic
                                    // minus static ETA, e.g. dynamicEta 1500 and staticEta 1200
                                    // give DelayTime 300; with no items nothing is set and
                                    // IsSuccessful stays false.
                                    Result.DelayTime = protoEtaResp.etaResults[0].dynamicEta - protoEtaResp.etaResults[0].staticEta;
                                    Result.IsSuccessful = true;
                                }
                            }                            
                        }
                    }
                }
            }
         }

        public Task<HomeOrWorkETAResult> GetHorWETAAsync(Alrovia.Foundation.Primitives.POI address, BackgroundETAParameters etaData, Windows.Devices.Geolocation.Geocoordinate location)
        {
            HorWETAHelper helper = new HorWETAHelper();
            return helper.GetETAData(address, etaData, location.Latitude, location.Longitude);
        }
    }
}
