// Generated from the app's resources by aapt, as Xamarin.Android does (Resources/, Properties/AndroidManifest.xml).
namespace Compass.SpeedLimit.Droid
{
    public partial class Resource
    {
        public partial class Animation
        {
            public const int zoom_in = 2130968576;
        }

        public partial class Drawable
        {
            public const int accurancyBadHolder = 2130837504;
            public const int accurancyMediumHolder = 2130837505;
            public const int accurancyOkHolder = 2130837506;
            public const int editLocationCar = 2130837507;
            public const int file = 2130837508;
            public const int folder = 2130837509;
            public const int image_login_5 = 2130837510;
            public const int image_sign_logo = 2130837511;
            public const int image_sign_logo_no_background = 2130837512;
            public const int selected_drawable = 2130837513;
            public const int sign_100 = 2130837514;
            public const int sign_120 = 2130837515;
            public const int sign_20 = 2130837516;
            public const int sign_25 = 2130837517;
            public const int sign_30 = 2130837518;
            public const int sign_35 = 2130837519;
            public const int sign_40 = 2130837520;
            public const int sign_45 = 2130837521;
            public const int sign_50 = 2130837522;
            public const int sign_55 = 2130837523;
            public const int sign_60 = 2130837524;
            public const int sign_65 = 2130837525;
            public const int sign_75 = 2130837526;
            public const int sign_80 = 2130837527;
            public const int sign_default = 2130837528;
        }

        public partial class Id
        {
            public const int SignFormDetailDescriptionText = 2131296335;
            public const int SignFormDetailLayout = 2131296325;
            public const int SignFormDetailMaintenancePrioritySpinner = 2131296334;
            public const int SignFormDetailMaintenanceRequireSpinner = 2131296333;
            public const int SignFormDetailMountingSpinner = 2131296331;
            public const int SignFormDetailRepeaterSwitch = 2131296336;
            public const int SignFormDetailRoundWidthText = 2131296332;
            public const int SignFormDetailSizeSpinner = 2131296330;
            public const int SignFormDetailSpeedLimitASpinner = 2131296328;
            public const int SignFormDetailSpeedLimitBSpinner = 2131296329;
            public const int SignFormDetailSpeedLimitLayout = 2131296327;
            public const int SignFormDetailStatusSpinner = 2131296326;
            public const int SignFormDetailTSMCompliantSwitch = 2131296337;
            public const int ThumbnailDonloadInProgress = 2131296316;
            public const int about_item = 2131296348;
            public const int action_item_delete = 2131296353;
            public const int action_item_edit = 2131296352;
            public const int action_map_type_hybrid = 2131296344;
            public const int action_map_type_normal = 2131296342;
            public const int action_map_type_satellite = 2131296343;
            public const int action_new_folder = 2131296338;
            public const int action_upload_cancel = 2131296351;
            public const int action_upload_save = 2131296350;
            public const int btnCancel = 2131296273;
            public const int btnCaptureData = 2131296278;
            public const int btnChoose = 2131296274;
            public const int btnLogin = 2131296287;
            public const int btnSigns = 2131296279;
            public const int btnSync = 2131296280;
            public const int btnThumbnailDownload = 2131296315;
            public const int editSignLayout = 2131296293;
            public const int edit_location_layout = 2131296307;
            public const int error_layout_icon_text = 2131296310;
            public const int error_play_services_layout = 2131296309;
            public const int error_resolve_play_services_button = 2131296311;
            public const int etNewFolder = 2131296275;
            public const int etPassword = 2131296286;
            public const int etUsername = 2131296285;
            public const int fileName = 2131296277;
            public const int file_list_fragment = 2131296272;
            public const int get_location_linearlayout = 2131296297;
            public const int help_item = 2131296349;
            public const int help_webview = 2131296269;
            public const int home_fragment = 2131296257;
            public const int imageItemDeleteButton = 2131296323;
            public const int imageItemImageView = 2131296321;
            public const int imageItemTextView = 2131296322;
            public const int imageView = 2131296276;
            public const int layout_login = 2131296258;
            public const int linearLayoutImageContainer = 2131296320;
            public const int loadingLayout = 2131296288;
            public const int loadingSync = 2131296289;
            public const int location_accuracy_textview = 2131296302;
            public const int location_button = 2131296299;
            public const int location_hint_textview = 2131296298;
            public const int location_relativelayout = 2131296300;
            public const int location_time_textview = 2131296301;
            public const int log_out_item = 2131296347;
            public const int loginForm = 2131296283;
            public const int login_fragment = 2131296260;
            public const int lvPendingSigns = 2131296282;
            public const int map = 2131296304;
            public const int map_form_fragment = 2131296312;
            public const int map_type_button = 2131296306;
            public const int menu_action_all_sings = 2131296340;
            public const int menu_action_my_sings = 2131296341;
            public const int menu_action_select_sign_list_sort = 2131296339;
            public const int noSignLayout = 2131296292;
            public const int progressBarSync = 2131296290;
            public const int progressSync = 2131296281;
            public const int set_location_button = 2131296308;
            public const int settings_item = 2131296346;
            public const int signFormDetailFragment = 2131296295;
            public const int signFormFragment = 2131296256;
            public const int signFormFromGalleryButton = 2131296318;
            public const int signFormLayout = 2131296319;
            public const int signFormLocationFragment = 2131296294;
            public const int signFormPictureCameraButton = 2131296317;
            public const int signFormPictureCount = 2131296314;
            public const int signFormPictureFragment = 2131296296;
            public const int signFormPictureLayout = 2131296313;
            public const int speedLimitsMap = 2131296262;
            public const int spinnerCounties = 2131296284;
            public const int text_label_version = 2131296259;
            public const int text_version = 2131296261;
            public const int touchable_wrapper = 2131296303;
            public const int tvCountry = 2131296264;
            public const int tvCurrentFolderPath = 2131296271;
            public const int tvDeviceDetails = 2131296266;
            public const int tvDisplayDetails = 2131296265;
            public const int tvGmsVersion = 2131296268;
            public const int tvOsVersion = 2131296267;
            public const int tvProgressStatus = 2131296291;
            public const int tvVersion = 2131296263;
            public const int upOneLevelButton = 2131296270;
            public const int upload_sample_instruction_item = 2131296345;
            public const int view_accurancy = 2131296305;
            public const int zoomLayoutItemImageView = 2131296324;
        }

        public partial class Layout
        {
            public const int activity_capture_new_sign = 2130903040;
            public const int activity_home = 2130903041;
            public const int activity_login = 2130903042;
            public const int activity_view_edit_signs = 2130903043;
            public const int dialog_about = 2130903044;
            public const int dialog_help = 2130903045;
            public const int dialog_warning = 2130903046;
            public const int file_picker = 2130903047;
            public const int FileDialog = 2130903048;
            public const int FileRow = 2130903049;
            public const int fragment_home = 2130903050;
            public const int fragment_login = 2130903051;
            public const int fragment_sign_form = 2130903052;
            public const int fragment_signform_location = 2130903053;
            public const int fragment_speedlimits_map = 2130903054;
            public const int map_form = 2130903055;
            public const int sign_form_picture_fragment = 2130903056;
            public const int sign_form_picture_item = 2130903057;
            public const int sign_form_picture_zoom_item = 2130903058;
            public const int SignFormDetailFragment = 2130903059;
        }

        public partial class Menu
        {
            public const int filepicker = 2131230720;
            public const int map_page_menu = 2131230721;
            public const int map_type_menu = 2131230722;
            public const int menu_home = 2131230723;
            public const int menu_main = 2131230724;
            public const int menu_upload_sign_fragment = 2131230725;
        }

        public partial class String
        {
            public const int about = 2131099668;
            public const int accuracy_input_view_text = 2131099689;
            public const int android_version_format = 2131099687;
            public const int app_name = 2131099648;
            public const int app_version = 2131099652;
            public const int app_version_format = 2131099683;
            public const int app_warning_message = 2131099663;
            public const int app_warning_title = 2131099662;
            public const int authenticating = 2131099656;
            public const int authentication_error = 2131099665;
            public const int authentication_error_required = 2131099664;
            public const int cancel = 2131099672;
            public const int capture_data = 2131099658;
            public const int choose = 2131099727;
            public const int current_location_popup = 2131099690;
            public const int delete = 2131099674;
            public const int delete_picture = 2131099712;
            public const int description = 2131099706;
            public const int device_details_format = 2131099686;
            public const int display_details_format = 2131099685;
            public const int download_thumbnails = 2131099711;
            public const int edit = 2131099673;
            public const int from_gallery = 2131099710;
            public const int get_location_button_template = 2131099695;
            public const int gms_version_format = 2131099688;
            public const int help = 2131099669;
            public const int help_title = 2131099670;
            public const int licenced_in_format = 2131099684;
            public const int location_accuracy_template = 2131099697;
            public const int log_out = 2131099667;
            public const int login = 2131099655;
            public const int maintenance_priority = 2131099705;
            public const int maintenance_required = 2131099704;
            public const int map_type = 2131099681;
            public const int map_type_hybrid = 2131099680;
            public const int map_type_normal = 2131099678;
            public const int map_type_satellite = 2131099679;
            public const int mounting = 2131099702;
            public const int new_folder = 2131099682;
            public const int new_folder_hint = 2131099728;
            public const int no = 2131099651;
            public const int no_sign_selected = 2131099693;
            public const int ok = 2131099649;
            public const int password_hint = 2131099654;
            public const int pending_signs = 2131099660;
            public const int pref_auto_upload_summary = 2131099721;
            public const int pref_auto_upload_title = 2131099720;
            public const int pref_clustering_summary = 2131099725;
            public const int pref_clustering_title = 2131099724;
            public const int pref_pictures_folder_title = 2131099719;
            public const int pref_upload_only_wifi_summary = 2131099723;
            public const int pref_upload_only_wifi_title = 2131099722;
            public const int repeater = 2131099707;
            public const int resolve_play_services = 2131099692;
            public const int road_width = 2131099703;
            public const int save = 2131099671;
            public const int set_location = 2131099691;
            public const int set_location_hint_template = 2131099694;
            public const int set_location_time_template = 2131099696;
            public const int settings = 2131099666;
            public const int show_all_signs = 2131099676;
            public const int show_my_signs = 2131099677;
            public const int show_signs = 2131099675;
            public const int sign_form_cancel_no = 2131099715;
            public const int sign_form_cancel_yes = 2131099714;
            public const int sign_form_images_number = 2131099713;
            public const int sign_form_picture_remove_dialog_cancel = 2131099717;
            public const int sign_form_picture_remove_dialog_confirm = 2131099716;
            public const int sign_form_picture_zoom_close_button = 2131099718;
            public const int signs = 2131099659;
            public const int size = 2131099701;
            public const int speed_limit_a = 2131099699;
            public const int speed_limit_b = 2131099700;
            public const int status = 2131099698;
            public const int sync = 2131099661;
            public const int synchronising = 2131099657;
            public const int take_picture = 2131099709;
            public const int tsm_compliant = 2131099708;
            public const int up_one_level = 2131099726;
            public const int username_hint = 2131099653;
            public const int yes = 2131099650;
        }

        public partial class Style
        {
            public const int Theme_SpeedLimits = 2131165184;
        }

        public partial class Xml
        {
            public const int preferences = 2131034112;
        }
    }
}
