namespace Drive.Common.Assets.i18n
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The app's strings, read from StringResources.resx in the UI culture.
    /// </summary>
    public class StringResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("Drive.Common.Assets.i18n.StringResources", typeof(StringResources).Assembly);
                return resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string WP8_Drive_Settings_Map_options_Radio_North_up { get { return ResourceManager.GetString("WP8_Drive_Settings_Map_options_Radio_North_up", Culture); } }
        public static string WP_Drive_Error_BetaCountries { get { return ResourceManager.GetString("WP_Drive_Error_BetaCountries", Culture); } }
        public static string WP_Drive_Error_Checkbox_Dont_warn_me_again { get { return ResourceManager.GetString("WP_Drive_Error_Checkbox_Dont_warn_me_again", Culture); } }
        public static string WP_Drive_FTU_Fake_Work { get { return ResourceManager.GetString("WP_Drive_FTU_Fake_Work", Culture); } }
        public static string WP_Drive_Licence_Subtitle_1 { get { return ResourceManager.GetString("WP_Drive_Licence_Subtitle_1", Culture); } }
        public static string WP_Drive_Licence_counties_Description_settings { get { return ResourceManager.GetString("WP_Drive_Licence_counties_Description_settings", Culture); } }
        public static string WP_Drive_MyCommute_Activated { get { return ResourceManager.GetString("WP_Drive_MyCommute_Activated", Culture); } }
        public static string WP_Drive_MyCommute_Activated_1 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Activated_1", Culture); } }
        public static string WP_Drive_MyCommute_Deactivated { get { return ResourceManager.GetString("WP_Drive_MyCommute_Deactivated", Culture); } }
        public static string WP_Drive_MyCommute_Deactivated_1 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Deactivated_1", Culture); } }
        public static string WP_Drive_MyCommute_Error_offline_3 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Error_offline_3", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_deactivated { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_deactivated", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_deactivated_1 { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_deactivated_1", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_disabled { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_disabled", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_offline { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_offline", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_offline_1 { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_offline_1", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_offline_2 { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_offline_2", Culture); } }
        public static string WP_Drive_MyCommute_LiveTile_timestamp { get { return ResourceManager.GetString("WP_Drive_MyCommute_LiveTile_timestamp", Culture); } }
        public static string WP_Drive_MyCommute_Location_Off { get { return ResourceManager.GetString("WP_Drive_MyCommute_Location_Off", Culture); } }
        public static string WP_Drive_MyCommute_Location_Off_3 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Location_Off_3", Culture); } }
        public static string WP_Drive_MyCommute_PinToStart { get { return ResourceManager.GetString("WP_Drive_MyCommute_PinToStart", Culture); } }
        public static string WP_Drive_MyCommute_Settings_Descr_1 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Settings_Descr_1", Culture); } }
        public static string WP_Drive_MyCommute_Settings_Descr_2 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Settings_Descr_2", Culture); } }
        public static string WP_Drive_MyCommute_Settings_Descr_4 { get { return ResourceManager.GetString("WP_Drive_MyCommute_Settings_Descr_4", Culture); } }
        public static string WP_Drive_MyCommute_Settings_Store_Off { get { return ResourceManager.GetString("WP_Drive_MyCommute_Settings_Store_Off", Culture); } }
        public static string WP_Drive_MyCommute_Settings_Store_On { get { return ResourceManager.GetString("WP_Drive_MyCommute_Settings_Store_On", Culture); } }
        public static string WP_Drive_MyCommute_Status_blocked { get { return ResourceManager.GetString("WP_Drive_MyCommute_Status_blocked", Culture); } }
        public static string WP_Drive_MyCommute_Unpin { get { return ResourceManager.GetString("WP_Drive_MyCommute_Unpin", Culture); } }
        public static string WP_Drive_MyCommute_button_1 { get { return ResourceManager.GetString("WP_Drive_MyCommute_button_1", Culture); } }
        public static string WP_Drive_MyCommute_to { get { return ResourceManager.GetString("WP_Drive_MyCommute_to", Culture); } }
        public static string WP_Drive_Online_Chkbox_StayOnline { get { return ResourceManager.GetString("WP_Drive_Online_Chkbox_StayOnline", Culture); } }
        public static string WP_Drive_PhoneSettings { get { return ResourceManager.GetString("WP_Drive_PhoneSettings", Culture); } }
        public static string WP_Drive_PinToSart_Title { get { return ResourceManager.GetString("WP_Drive_PinToSart_Title", Culture); } }
        public static string WP_Drive_Recent_None { get { return ResourceManager.GetString("WP_Drive_Recent_None", Culture); } }
        public static string WP_Drive_Settings_AutoZoom_TurnedOff { get { return ResourceManager.GetString("WP_Drive_Settings_AutoZoom_TurnedOff", Culture); } }
        public static string WP_Drive_Settings_AutoZoom_TurnedOn { get { return ResourceManager.GetString("WP_Drive_Settings_AutoZoom_TurnedOn", Culture); } }
        public static string WP_Drive_Settings_Fav_Hidden { get { return ResourceManager.GetString("WP_Drive_Settings_Fav_Hidden", Culture); } }
        public static string WP_Drive_Settings_Fav_Shown { get { return ResourceManager.GetString("WP_Drive_Settings_Fav_Shown", Culture); } }
        public static string WP_Drive_Settings_Landmarks_Hidden { get { return ResourceManager.GetString("WP_Drive_Settings_Landmarks_Hidden", Culture); } }
        public static string WP_Drive_Settings_Landmarks_Shown { get { return ResourceManager.GetString("WP_Drive_Settings_Landmarks_Shown", Culture); } }
        public static string WP_Drive_SomethingWrong { get { return ResourceManager.GetString("WP_Drive_SomethingWrong", Culture); } }
        public static string WP_Drive_Upgrade_Status_Installed { get { return ResourceManager.GetString("WP_Drive_Upgrade_Status_Installed", Culture); } }
        public static string WP_Drive_online_connection_Status_Off { get { return ResourceManager.GetString("WP_Drive_online_connection_Status_Off", Culture); } }
        public static string WP_Drive_online_connection_Status_On { get { return ResourceManager.GetString("WP_Drive_online_connection_Status_On", Culture); } }
        public static string poi_car_dealer_repair { get { return ResourceManager.GetString("poi_car_dealer_repair", Culture); } }
        public static string poi_car_rental { get { return ResourceManager.GetString("poi_car_rental", Culture); } }
        public static string poi_cash_dispenser { get { return ResourceManager.GetString("poi_cash_dispenser", Culture); } }
        public static string poi_hospital { get { return ResourceManager.GetString("poi_hospital", Culture); } }
        public static string poi_hotel { get { return ResourceManager.GetString("poi_hotel", Culture); } }
        public static string poi_parking_facility { get { return ResourceManager.GetString("poi_parking_facility", Culture); } }
        public static string poi_petrol_station { get { return ResourceManager.GetString("poi_petrol_station", Culture); } }
        public static string poi_police_emergency { get { return ResourceManager.GetString("poi_police_emergency", Culture); } }
        public static string poi_post_office { get { return ResourceManager.GetString("poi_post_office", Culture); } }
        public static string poi_rest_area { get { return ResourceManager.GetString("poi_rest_area", Culture); } }
        public static string wp7_drive_3d_tgl { get { return ResourceManager.GetString("wp7_drive_3d_tgl", Culture); } }
        public static string wp7_drive_GPS_power_saving_off_subitem { get { return ResourceManager.GetString("wp7_drive_GPS_power_saving_off_subitem", Culture); } }
        public static string wp7_drive_GPS_power_saving_on_subitem { get { return ResourceManager.GetString("wp7_drive_GPS_power_saving_on_subitem", Culture); } }
        public static string wp7_drive_MyCommute_dlg_Exit { get { return ResourceManager.GetString("wp7_drive_MyCommute_dlg_Exit", Culture); } }
        public static string wp7_drive_Off { get { return ResourceManager.GetString("wp7_drive_Off", Culture); } }
        public static string wp7_drive_On { get { return ResourceManager.GetString("wp7_drive_On", Culture); } }
        public static string wp7_drive_PinToStart { get { return ResourceManager.GetString("wp7_drive_PinToStart", Culture); } }
        public static string wp7_drive_auto_subitem { get { return ResourceManager.GetString("wp7_drive_auto_subitem", Culture); } }
        public static string wp7_drive_bo_voice_err { get { return ResourceManager.GetString("wp7_drive_bo_voice_err", Culture); } }
        public static string wp7_drive_cancel_app_bar { get { return ResourceManager.GetString("wp7_drive_cancel_app_bar", Culture); } }
        public static string wp7_drive_day_subitem { get { return ResourceManager.GetString("wp7_drive_day_subitem", Culture); } }
        public static string wp7_drive_delete_this_favourite_dlg { get { return ResourceManager.GetString("wp7_drive_delete_this_favourite_dlg", Culture); } }
        public static string wp7_drive_dgl_GoOnline_1 { get { return ResourceManager.GetString("wp7_drive_dgl_GoOnline_1", Culture); } }
        public static string wp7_drive_dlg_DoYouWantToStop { get { return ResourceManager.GetString("wp7_drive_dlg_DoYouWantToStop", Culture); } }
        public static string wp7_drive_download_voice_go_online_dlg { get { return ResourceManager.GetString("wp7_drive_download_voice_go_online_dlg", Culture); } }
        public static string wp7_drive_downloading_persentage_voice_not { get { return ResourceManager.GetString("wp7_drive_downloading_persentage_voice_not", Culture); } }
        public static string wp7_drive_enable_all_btn { get { return ResourceManager.GetString("wp7_drive_enable_all_btn", Culture); } }
        public static string wp7_drive_ftu_cancel_btn { get { return ResourceManager.GetString("wp7_drive_ftu_cancel_btn", Culture); } }
        public static string wp7_drive_ftu_done_not { get { return ResourceManager.GetString("wp7_drive_ftu_done_not", Culture); } }
        public static string wp7_drive_go_error_in_synching_favs_err { get { return ResourceManager.GetString("wp7_drive_go_error_in_synching_favs_err", Culture); } }
        public static string wp7_drive_go_online_to_open_internet_dlg { get { return ResourceManager.GetString("wp7_drive_go_online_to_open_internet_dlg", Culture); } }
        public static string wp7_drive_go_online_to_synch_favs_dlg { get { return ResourceManager.GetString("wp7_drive_go_online_to_synch_favs_dlg", Culture); } }
        public static string wp7_drive_gps_disabled_not { get { return ResourceManager.GetString("wp7_drive_gps_disabled_not", Culture); } }
        public static string wp7_drive_gps_lost_not { get { return ResourceManager.GetString("wp7_drive_gps_lost_not", Culture); } }
        public static string wp7_drive_location_turned_off_subitem { get { return ResourceManager.GetString("wp7_drive_location_turned_off_subitem", Culture); } }
        public static string wp7_drive_location_turned_on_subitem { get { return ResourceManager.GetString("wp7_drive_location_turned_on_subitem", Culture); } }
        public static string wp7_drive_looking_gps_not { get { return ResourceManager.GetString("wp7_drive_looking_gps_not", Culture); } }
        public static string wp7_drive_mycommute_MenuEntry { get { return ResourceManager.GetString("wp7_drive_mycommute_MenuEntry", Culture); } }
        public static string wp7_drive_mycommute_ftu_eyecatcher_btn { get { return ResourceManager.GetString("wp7_drive_mycommute_ftu_eyecatcher_btn", Culture); } }
        public static string wp7_drive_mycommute_settings_wrongsim_item { get { return ResourceManager.GetString("wp7_drive_mycommute_settings_wrongsim_item", Culture); } }
        public static string wp7_drive_night_subitem { get { return ResourceManager.GetString("wp7_drive_night_subitem", Culture); } }
        public static string wp7_drive_no_btn_short { get { return ResourceManager.GetString("wp7_drive_no_btn_short", Culture); } }
        public static string wp7_drive_nps_goonline_dlg { get { return ResourceManager.GetString("wp7_drive_nps_goonline_dlg", Culture); } }
        public static string wp7_drive_offline_subitem { get { return ResourceManager.GetString("wp7_drive_offline_subitem", Culture); } }
        public static string wp7_drive_ok_btn { get { return ResourceManager.GetString("wp7_drive_ok_btn", Culture); } }
        public static string wp7_drive_ok_btn_short { get { return ResourceManager.GetString("wp7_drive_ok_btn_short", Culture); } }
        public static string wp7_drive_online_subitem { get { return ResourceManager.GetString("wp7_drive_online_subitem", Culture); } }
        public static string wp7_drive_privacy_policy_link { get { return ResourceManager.GetString("wp7_drive_privacy_policy_link", Culture); } }
        public static string wp7_drive_refine_destination_btn { get { return ResourceManager.GetString("wp7_drive_refine_destination_btn", Culture); } }
        public static string wp7_drive_roaming_dlg { get { return ResourceManager.GetString("wp7_drive_roaming_dlg", Culture); } }
        public static string wp7_drive_route_cal_no_route_err { get { return ResourceManager.GetString("wp7_drive_route_cal_no_route_err", Culture); } }
        public static string wp7_drive_route_cal_not_reachable_err { get { return ResourceManager.GetString("wp7_drive_route_cal_not_reachable_err", Culture); } }
        public static string wp7_drive_route_cal_offline_try_online_err { get { return ResourceManager.GetString("wp7_drive_route_cal_offline_try_online_err", Culture); } }
        public static string wp7_drive_route_cal_route_settings_dis_err { get { return ResourceManager.GetString("wp7_drive_route_cal_route_settings_dis_err", Culture); } }
        public static string wp7_drive_route_cal_start_not_reachable_err { get { return ResourceManager.GetString("wp7_drive_route_cal_start_not_reachable_err", Culture); } }
        public static string wp7_drive_route_calculation_online_con_needed_dlg { get { return ResourceManager.GetString("wp7_drive_route_calculation_online_con_needed_dlg", Culture); } }
        public static string wp7_drive_route_settings_ferries_item { get { return ResourceManager.GetString("wp7_drive_route_settings_ferries_item", Culture); } }
        public static string wp7_drive_route_settings_hdr { get { return ResourceManager.GetString("wp7_drive_route_settings_hdr", Culture); } }
        public static string wp7_drive_route_settings_motorailtrains_item { get { return ResourceManager.GetString("wp7_drive_route_settings_motorailtrains_item", Culture); } }
        public static string wp7_drive_route_settings_motorways_item { get { return ResourceManager.GetString("wp7_drive_route_settings_motorways_item", Culture); } }
        public static string wp7_drive_route_settings_tollroads_item { get { return ResourceManager.GetString("wp7_drive_route_settings_tollroads_item", Culture); } }
        public static string wp7_drive_route_settings_tunnels_item { get { return ResourceManager.GetString("wp7_drive_route_settings_tunnels_item", Culture); } }
        public static string wp7_drive_route_settings_unpavedroads_item { get { return ResourceManager.GetString("wp7_drive_route_settings_unpavedroads_item", Culture); } }
        public static string wp7_drive_save_app_bar { get { return ResourceManager.GetString("wp7_drive_save_app_bar", Culture); } }
        public static string wp7_drive_search_no_connection_err { get { return ResourceManager.GetString("wp7_drive_search_no_connection_err", Culture); } }
        public static string wp7_drive_service_terms_link { get { return ResourceManager.GetString("wp7_drive_service_terms_link", Culture); } }
        public static string wp7_drive_set_destination_item { get { return ResourceManager.GetString("wp7_drive_set_destination_item", Culture); } }
        public static string wp7_drive_speed_limit_alert_above { get { return ResourceManager.GetString("wp7_drive_speed_limit_alert_above", Culture); } }
        public static string wp7_drive_speed_limit_alert_off_subitem { get { return ResourceManager.GetString("wp7_drive_speed_limit_alert_off_subitem", Culture); } }
        public static string wp7_drive_speed_limit_alert_on_subitem { get { return ResourceManager.GetString("wp7_drive_speed_limit_alert_on_subitem", Culture); } }
        public static string wp7_drive_speed_limit_alert_under { get { return ResourceManager.GetString("wp7_drive_speed_limit_alert_under", Culture); } }
        public static string wp7_drive_undefined_location_item { get { return ResourceManager.GetString("wp7_drive_undefined_location_item", Culture); } }
        public static string wp7_drive_unit_feet { get { return ResourceManager.GetString("wp7_drive_unit_feet", Culture); } }
        public static string wp7_drive_unit_hour { get { return ResourceManager.GetString("wp7_drive_unit_hour", Culture); } }
        public static string wp7_drive_unit_kilometers { get { return ResourceManager.GetString("wp7_drive_unit_kilometers", Culture); } }
        public static string wp7_drive_unit_kilometersperhour { get { return ResourceManager.GetString("wp7_drive_unit_kilometersperhour", Culture); } }
        public static string wp7_drive_unit_meters { get { return ResourceManager.GetString("wp7_drive_unit_meters", Culture); } }
        public static string wp7_drive_unit_miles { get { return ResourceManager.GetString("wp7_drive_unit_miles", Culture); } }
        public static string wp7_drive_unit_milesperhour { get { return ResourceManager.GetString("wp7_drive_unit_milesperhour", Culture); } }
        public static string wp7_drive_unit_minute { get { return ResourceManager.GetString("wp7_drive_unit_minute", Culture); } }
        public static string wp7_drive_unit_second { get { return ResourceManager.GetString("wp7_drive_unit_second", Culture); } }
        public static string wp7_drive_unit_yards { get { return ResourceManager.GetString("wp7_drive_unit_yards", Culture); } }
        public static string wp7_drive_units_imperial_uk_subitem { get { return ResourceManager.GetString("wp7_drive_units_imperial_uk_subitem", Culture); } }
        public static string wp7_drive_units_imperial_us_subitem { get { return ResourceManager.GetString("wp7_drive_units_imperial_us_subitem", Culture); } }
        public static string wp7_drive_units_metric_subitem { get { return ResourceManager.GetString("wp7_drive_units_metric_subitem", Culture); } }
        public static string wp7_drive_voice_download_mem_full_err { get { return ResourceManager.GetString("wp7_drive_voice_download_mem_full_err", Culture); } }
        public static string wp7_drive_voice_download_network_lost_err { get { return ResourceManager.GetString("wp7_drive_voice_download_network_lost_err", Culture); } }
        public static string wp7_drive_voice_installation_err { get { return ResourceManager.GetString("wp7_drive_voice_installation_err", Culture); } }
        public static string wp7_drive_voice_later_btn { get { return ResourceManager.GetString("wp7_drive_voice_later_btn", Culture); } }
        public static string wp7_drive_voice_none { get { return ResourceManager.GetString("wp7_drive_voice_none", Culture); } }
        public static string wp7_drive_yes_btn_short { get { return ResourceManager.GetString("wp7_drive_yes_btn_short", Culture); } }
        public static string wp7_maploader_not_enough_disk_space_txt { get { return ResourceManager.GetString("wp7_maploader_not_enough_disk_space_txt", Culture); } }
        public static string wp8_drive_SignIn_go_online { get { return ResourceManager.GetString("wp8_drive_SignIn_go_online", Culture); } }
        public static string wp_drive_PreparingDownload { get { return ResourceManager.GetString("wp_drive_PreparingDownload", Culture); } }
        public static string wp_drive_RoutePreview_error_9 { get { return ResourceManager.GetString("wp_drive_RoutePreview_error_9", Culture); } }
        public static string wp_drive_RoutePreview_error_9_1 { get { return ResourceManager.GetString("wp_drive_RoutePreview_error_9_1", Culture); } }
        public static string wp_drive_SignedInAs { get { return ResourceManager.GetString("wp_drive_SignedInAs", Culture); } }
        public static string wp_drive_about_version { get { return ResourceManager.GetString("wp_drive_about_version", Culture); } }
        public static string wp_drive_button_1 { get { return ResourceManager.GetString("wp_drive_button_1", Culture); } }
        public static string wp_drive_button_SHOWROUTE { get { return ResourceManager.GetString("wp_drive_button_SHOWROUTE", Culture); } }
        public static string wp_drive_compass_2DTrack { get { return ResourceManager.GetString("wp_drive_compass_2DTrack", Culture); } }
        public static string wp_drive_error_licence_title_2 { get { return ResourceManager.GetString("wp_drive_error_licence_title_2", Culture); } }
        public static string wp_drive_fav_2 { get { return ResourceManager.GetString("wp_drive_fav_2", Culture); } }
        public static string wp_drive_ftu_next { get { return ResourceManager.GetString("wp_drive_ftu_next", Culture); } }
        public static string wp_drive_ftu_voice_3 { get { return ResourceManager.GetString("wp_drive_ftu_voice_3", Culture); } }
        public static string wp_drive_ftu_voice_8 { get { return ResourceManager.GetString("wp_drive_ftu_voice_8", Culture); } }
        public static string wp_drive_licence_error_3 { get { return ResourceManager.GetString("wp_drive_licence_error_3", Culture); } }
        public static string wp_drive_licence_upgrade { get { return ResourceManager.GetString("wp_drive_licence_upgrade", Culture); } }
        public static string wp_drive_mapSettings_trafficFlowsStatusOff_a12 { get { return ResourceManager.GetString("wp_drive_mapSettings_trafficFlowsStatusOff_a12", Culture); } }
        public static string wp_drive_mapSettings_trafficFlowsStatusOn_a11 { get { return ResourceManager.GetString("wp_drive_mapSettings_trafficFlowsStatusOn_a11", Culture); } }
        public static string wp_drive_myCarLocation_errorNoPositionFound_e0g { get { return ResourceManager.GetString("wp_drive_myCarLocation_errorNoPositionFound_e0g", Culture); } }
        public static string wp_drive_myCarLocation_featureName_e00 { get { return ResourceManager.GetString("wp_drive_myCarLocation_featureName_e00", Culture); } }
        public static string wp_drive_myCarLocation_pinToStartSubLine_e0c { get { return ResourceManager.GetString("wp_drive_myCarLocation_pinToStartSubLine_e0c", Culture); } }
        public static string wp_drive_myCarLocation_unpinFromStartSubLine_e0a { get { return ResourceManager.GetString("wp_drive_myCarLocation_unpinFromStartSubLine_e0a", Culture); } }
        public static string wp_drive_myCarLocation_unpinFromStart_e0b { get { return ResourceManager.GetString("wp_drive_myCarLocation_unpinFromStart_e0b", Culture); } }
        public static string wp_drive_myCarLocation_yourCar_e1c { get { return ResourceManager.GetString("wp_drive_myCarLocation_yourCar_e1c", Culture); } }
        public static string wp_drive_setFromMap_unknownPlaceTitle_c01 { get { return ResourceManager.GetString("wp_drive_setFromMap_unknownPlaceTitle_c01", Culture); } }
        public static string wp_drive_settings_NavigationLicense_text_5 { get { return ResourceManager.GetString("wp_drive_settings_NavigationLicense_text_5", Culture); } }
        public static string wp_drive_settings_licence_1 { get { return ResourceManager.GetString("wp_drive_settings_licence_1", Culture); } }
        public static string wp_drive_settings_licence_status_1 { get { return ResourceManager.GetString("wp_drive_settings_licence_status_1", Culture); } }
        public static string wp_drive_voice_error_11 { get { return ResourceManager.GetString("wp_drive_voice_error_11", Culture); } }
        public static string wplegal_about_privacy_supplement { get { return ResourceManager.GetString("wplegal_about_privacy_supplement", Culture); } }
        public static string wplegal_blue_download { get { return ResourceManager.GetString("wplegal_blue_download", Culture); } }
        public static string wplegal_blue_new { get { return ResourceManager.GetString("wplegal_blue_new", Culture); } }
        public static string wplegal_btn_close { get { return ResourceManager.GetString("wplegal_btn_close", Culture); } }
        public static string wplegal_btn_update { get { return ResourceManager.GetString("wplegal_btn_update", Culture); } }
        public static string wplegal_improvement_program_notice { get { return ResourceManager.GetString("wplegal_improvement_program_notice", Culture); } }
        public static string wplegal_improvement_program_notice_controls_app { get { return ResourceManager.GetString("wplegal_improvement_program_notice_controls_app", Culture); } }
        public static string wplegal_improvement_program_notice_controls_device { get { return ResourceManager.GetString("wplegal_improvement_program_notice_controls_device", Culture); } }
        public static string wplegal_notice_text { get { return ResourceManager.GetString("wplegal_notice_text", Culture); } }
        public static string wplegal_notice_text_mapsensor_drive { get { return ResourceManager.GetString("wplegal_notice_text_mapsensor_drive", Culture); } }
        public static string wplegal_notice_text_safety { get { return ResourceManager.GetString("wplegal_notice_text_safety", Culture); } }
        public static string wplegal_privacy_supplement_information { get { return ResourceManager.GetString("wplegal_privacy_supplement_information", Culture); } }
        public static string wplegal_terms_acceptance { get { return ResourceManager.GetString("wplegal_terms_acceptance", Culture); } }
        public static string wp7_drive_drive_btn { get { return ResourceManager.GetString("wp7_drive_drive_btn", Culture); } }
        public static string wp7_drive_directions_btn { get { return ResourceManager.GetString("wp7_drive_directions_btn", Culture); } }
        public static string wp7_drive_calculating_route { get { return ResourceManager.GetString("wp7_drive_calculating_route", Culture); } }
        public static string wp7_drive_no_position { get { return ResourceManager.GetString("wp7_drive_no_position", Culture); } }
        public static string wp7_drive_app_name { get { return ResourceManager.GetString("wp7_drive_app_name", Culture); } }
        public static string wp7_drive_app_name_capital { get { return ResourceManager.GetString("wp7_drive_app_name_capital", Culture); } }
        public static string wplegal_open_source_software_notices { get { return ResourceManager.GetString("wplegal_open_source_software_notices", Culture); } }
    }
}
