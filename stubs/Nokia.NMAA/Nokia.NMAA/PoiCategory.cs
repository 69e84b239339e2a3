// Stands in for the native map, routing, guidance and voice engine Nokia.NMAA.
namespace Nokia.NMAA
{
    /// <summary>The map's point-of-interest categories that the app shows.</summary>
    public enum PoiCategory
    {
        ATM_CashDispenser,
        AutoServ_BuildingArea,
        Business_FacilityCarRental,
        Car_DealerAuto_Repair_Shop,
        Hospital_LeisureHospital,
        Hotel_MotelPub,
        Outdoor_OpenAreaAirport_parking,
        Outdoor_OpenAreaParking_Area,
        Parking_ServiceFacility,
        Post_Office_Savings_Bank,
        PublicUtility_Official_BuildingPolice_Station,
        RestStopsRest_Areas,
        Restaurant_Service_AreaPetrol_Station
    }
}
