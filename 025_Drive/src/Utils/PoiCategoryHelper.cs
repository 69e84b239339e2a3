/*
 * Maps each POI category bundle to a localized title, a list icon URI and the list of underlying
 * PoiCategory values. All three methods switch over the same ten bundles. A bundle that none of
 * them lists gives an empty title, a null URI and an empty list, so a new bundle needs a case in
 * each switch.
 */
using System;
using System.Collections.Generic;
using Nokia.NMAA;
using Drive.Services.Interfaces;
using Drive.Common.Assets.i18n;

namespace Drive.Utils
{
    public static class PoiCategoryHelper
    {
        public static string GetPoiCategoryBundleTitle(PoiCategoryBundle bundle)
        {
            // The empty-string default is what an unlisted bundle returns, rather than null.
            var result = "";
            switch (bundle)
            {
                case PoiCategoryBundle.CarRepair:
                    result = StringResources.poi_car_dealer_repair;
                    break;
                case PoiCategoryBundle.CarRentals:
                    result = StringResources.poi_car_rental;
                    break;
                case PoiCategoryBundle.CashDispenser:
                    result = StringResources.poi_cash_dispenser;
                    break;
                case PoiCategoryBundle.Hospitals:
                    result = StringResources.poi_hospital;
                    break;
                case PoiCategoryBundle.Hotels:
                    result = StringResources.poi_hotel;
                    break;
                case PoiCategoryBundle.Parking:
                    result = StringResources.poi_parking_facility;
                    break;
                case PoiCategoryBundle.PetrolStation:
                    result = StringResources.poi_petrol_station;
                    break;
                case PoiCategoryBundle.Police_Emergency:
                    result = StringResources.poi_police_emergency;
                    break;
                case PoiCategoryBundle.PostOffice:
                    result = StringResources.poi_post_office;
                    break;
                case PoiCategoryBundle.RestArea:
                    result = StringResources.poi_rest_area;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds a relative asset path from a fixed folder and a per-bundle file name; with no
        /// file name it returns null instead of a URI.
        /// </summary>
        public static Uri GetPoiCategorListItemImageUri(PoiCategoryBundle bundle)
        {
            Uri result = null;
            // The trailing slash lets the file name be appended directly.
            string path = "/Assets/Images/ListIcons/PoiCategories/";
            var imgName = "";
            switch (bundle)
            {
                case PoiCategoryBundle.CarRepair:
                    imgName = "business_cardealer.png";
                    break;
                case PoiCategoryBundle.CarRentals:
                    imgName = "business_carrental.png";
                    break;
                case PoiCategoryBundle.CashDispenser:
                    imgName = "business_atm.png";
                    break;
                case PoiCategoryBundle.Hospitals:
                    imgName = "facilities_hospital.png";
                    break;
                case PoiCategoryBundle.Hotels:
                    imgName = "accommodation_main.png";
                    break;
                case PoiCategoryBundle.Parking:
                    imgName = "facilities_parking.png";
                    break;
                case PoiCategoryBundle.PetrolStation:
                    imgName = "business_petrolstation.png";
                    break;
                case PoiCategoryBundle.Police_Emergency:
                    imgName = "business_police.png";
                    break;
                case PoiCategoryBundle.PostOffice:
                    imgName = "business_post.png";
                    break;
                case PoiCategoryBundle.RestArea:
                    imgName = "facilities_publictoilet.png";
                    break;
            }

            // The check relies on imgName staying empty when no case matched. For example, Hotels
            // gives "/Assets/Images/ListIcons/PoiCategories/accommodation_main.png", which
            // RelativeOrAbsolute keeps as a relative URI because of the leading slash.
            if (!string.IsNullOrEmpty(imgName))
            {
                result = new Uri(path + imgName, UriKind.RelativeOrAbsolute);
            }

            return result;
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it. A bundle can cover several
        /// categories: CarRepair adds two and Parking adds three. An unlisted bundle gives an empty
        /// list, not null.
        /// </summary>
        public static List<PoiCategory> GetPoiCategoryList(PoiCategoryBundle bundle)
        {
            var result = new List<PoiCategory>();

            switch (bundle)
            {
                case PoiCategoryBundle.CarRepair:
                    result.Add(PoiCategory.AutoServ_BuildingArea);
                    result.Add(PoiCategory.Car_DealerAuto_Repair_Shop);
                    break;
                case PoiCategoryBundle.CarRentals:
                    result.Add(PoiCategory.Business_FacilityCarRental);
                    break;
                case PoiCategoryBundle.CashDispenser:
                    result.Add(PoiCategory.ATM_CashDispenser);
                    break;
                case PoiCategoryBundle.Hospitals:
                    result.Add(PoiCategory.Hospital_LeisureHospital);
                    break;
                case PoiCategoryBundle.Hotels:
                    result.Add(PoiCategory.Hotel_MotelPub);
                    break;
                case PoiCategoryBundle.Parking:
                    // Parking joins airport parking, parking facilities and open parking areas
                    // under one bundle.
                    result.Add(PoiCategory.Outdoor_OpenAreaAirport_parking);
                    result.Add(PoiCategory.Parking_ServiceFacility);
                    result.Add(PoiCategory.Outdoor_OpenAreaParking_Area);
                    break;
                case PoiCategoryBundle.PetrolStation:
                    result.Add(PoiCategory.Restaurant_Service_AreaPetrol_Station);
                    break;
                case PoiCategoryBundle.Police_Emergency:
                    result.Add(PoiCategory.PublicUtility_Official_BuildingPolice_Station);
                    break;
                case PoiCategoryBundle.PostOffice:
                    result.Add(PoiCategory.Post_Office_Savings_Bank);
                    break;
                case PoiCategoryBundle.RestArea:
                    result.Add(PoiCategory.RestStopsRest_Areas);
                    break;
            }

            return result;
        }

    }
}
