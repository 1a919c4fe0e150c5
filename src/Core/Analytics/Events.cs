/*
 * Analytics event names kept as string constants in one place. The constant names are only code
 * identifiers, while the values are the names that are recorded. Renaming a constant changes
 * nothing that is sent, but editing a value starts a new event name, and earlier data stays under
 * the old one. Constants are grouped by feature, with blank lines or short comments between
 * groups.
 */
namespace Core.Analytics
{
	public class Events 
	{
		/// <summary>
		/// Game-session events: a last-chance offer, end-of-run stats, tutorial completion, and
		/// world or planet travel.
		/// </summary>
		public const string ONE_LAST_CHANCE = "one_last_chance";
		public const string GAME_OVER_STATS = "rocketdodge_game_over_stats";
        public const string TUTORIAL_COMPLETE = "tutorial_complete";
        public const string WORLD_UNLOCKED = "world_unlocked";
        public const string TRAVEL_TO_PLANET = "travel_to_planet";
        public const string FREE_PRIZE_AWARDED = "free_prize_awarded";
        /// <summary>
        /// Events for progress toward a vehicle, paid with coins or with a rewarded video, and for
        /// vehicle upgrades.
        /// </summary>
        public const string COINS_TOWARDS_VEHICLE = "coins_towards_vehicle";
        public const string REWARD_VID_TOWARDS_VEHICLE = "reward_vid_towards_vehicle";
        public const string VEHICLE_UPGRADE = "vehicle_upgrade";
        public const string FORCE_UPGRADE_SHOWN = "forced_upgrade_popup";
        public const string PUSH_NOTIFICATIONS_ACCEPTED_IOS = "push_notifications_accepted_ios";
        public const string NEW_GAME_INSTALLATION = "new_game_installation";
        public const string SESSION_LENGTH = "session_length";
        /// <summary>
        /// UI_SCREEN and UI_BUTTON have values that differ from their constant names, so search for
        /// the value string when tracing recorded data.
        /// </summary>
        public const string UI_SCREEN = "uiscreen";
        public const string UI_BUTTON = "uiselect";
        public const string IMAGE_OVER_SIZE_LIMIT = "imageOverSizeLimit";


        /// <summary>
        /// Ad lifecycle events for interstitial, rewarded, banner and playable ads: displayed,
        /// clicked, closed, rewarded, skipped or failed.
        /// </summary>
        public const string AD_INTERSTITIAL_DISPLAYED = "ad_interstitial_displayed";
        public const string AD_INTERSTITIAL_SHOW_FAILED = "ad_interstitial_show_failed";
        public const string AD_INTERSTITIAL_NOT_LOADED = "ad_interstitial_not_loaded";
        public const string AD_REWARD_DISPLAYED = "ad_reward_displayed";
        public const string AD_INTERSTITIAL_CLOSED = "ad_interstitial_closed";
        public const string AD_INTERSTITIAL_CLICKED = "ad_interstitial_clicked";
        public const string AD_REWARD_CLOSED = "ad_reward_closed";
        public const string AD_REWARD_REWARDED = "ad_reward_rewarded";
        public const string AD_REWARD_SKIPPED = "ad_reward_skipped";
        public const string AD_REWARD_FAILED = "ad_reward_failed";
        public const string AD_BANNER_CLICKED = "ad_banner_clicked";
        public const string AD_VIDEO_CONTINUE = "ad_video_continue";
        public const string NO_ADS_PRESSED = "no_ads_pressed";
        public const string AD_PLAYABLE_REWARDED = "ad_playable_rewarded";
        public const string AD_PLAYABLE_FAILED = "ad_playable_failed";
        public const string AD_PLAYABLE_CLOSED = "ad_playable_closed";
        public const string AD_PLAYABLE_DISPLAYED = "ad_playable_displayed";
        /// <summary>
        /// These values use a different case style from most others here, so copy the exact string
        /// when matching recorded data.
        /// </summary>
        public const string AD_ATTRIBUTION = "adAttribution";
		public const string AD_ATTRIBUTION_ANON_PLAYER = "adAttributionAnonPlayer";
        public const string AD_WATCHED = "AdWatched";

        public const string TUTORIAL_PLAYED = "tutorial_played";


        /// <summary>
        /// Purchase events; each of the three has its own value.
        /// </summary>
        public const string APPSFLYER_PRODUCT_PURCHASED = "appsflyer_product_purchased";
        public const string PURCHASED_PRODUCT = "purchased_product";
		public const string KANGA_PURCHASE_SPEND = "kanga_purchase_spend";
		

        /// <summary>
        /// Replay moment events; the constant names and their values differ, so match on the value.
        /// </summary>
        public const string EVERYPLAY_REPLAY_MOMENT_CLICKED = "replay_moment_clicked";
        public const string EVERYPLAY_MOMENT_SHARED = "replay_moment_shared";

 
    //ADVENTURE
        public const string GAME_OVER = "game_over";

        /// <summary>
        /// Buttons on the adventure result screen.
        /// </summary>
        public const string ADVENTURE_RETRY = "adventure_retry";
        public const string ADVENTURE_HOME = "adventure_home";
        public const string ADVENTURE_NEXT = "adventure_next";

        //debugger
        public const string LEVEL_SKIPPED = "level_skipped";

        public const string ADVENTURE_PRESSED = "adventure_pressed";

         /// <summary>
         /// Login outcome events for a social network login.
         /// </summary>
         public const string FACEBOOK_LOGIN_SUCCESS = "facebook_login_success";	
         public const string FACEBOOK_LOGIN_FAIL = "facebook_login_fail";

         public const string MOMENT_SHARED = "moment_shared";

         public const string AMBIENT_VIDEO_CLICK = "ambient_video_clicked";

         /// <summary>
         /// The constant is named for banner clicks, but the value sent is
         /// "ellavio_banner_clicked".
         /// </summary>
         public const string BANNER_ADD_CLICK = "ellavio_banner_clicked";

         /// <summary>
         /// Cross-promotion interstitial events; their values share a prefix with BANNER_ADD_CLICK
         /// above.
         /// </summary>
         public const string ELLAVIO_INTERSITIAL_DISPLAYED = "ellavio_intersitial_displayed";
         public const string ELLAVIO_INTERSITIAL_CLICKED = "ellavio_intersitial_clicked";
         public const string ELLAVIO_INTERSITIAL_CLOSED = "ellavio_intersitial_closed";

		 /// <summary>
		 /// Rating prompt events: the native prompt being shown and the rate button press.
		 /// </summary>
		 public const string NATIVE_RATEAPP_SHOW = "native_rateapp_show";
		 public const string RATE_US_PRESSED = "rate_us_pressed";

		 /// <summary>
		 /// Competition events, from acknowledging the competition through picking a team to
		 /// claiming a prize.
		 /// </summary>
		 public const string COMPETITION_ACKNOWLEDGED = "competition_acknowledged";
		 public const string COMPETITION_PICKED_TEAM = "competition_picked_team";
		 public const string COMPETITION_STATS_PRESSED = "competition_stats_pressed";
		 public const string COMPETITION_PRIZE_CLAIMED = "competition_prize_claimed";
		 public const string COMPETITION_PERSONAL_GOAL_ACHIEVED = "competition_personal_goal_achieved";

		/// <summary>
		/// Offer events; each is logged when an offer is shown and again when it is accepted.
		/// </summary>
		public const string DOUBLE_XP_DISPLAYED = "double_xp_displayed";
		public const string DOUBLE_XP_ACCEPTED = "double_xp_accepted";

		public const string PRIZE_AWARDED = "prize_awarded";
		public const string PRIZE_REROLL = "prize_reroll";

		/// <summary>
		/// COSMETICS_CHANGED has a value spelled differently from its constant name, so search for
		/// the value itself.
		/// </summary>
		public const string COSMETICS_PRESSED = "cosmetics_pressed";
		public const string COSMETICS_CHANGED = "costmetics_changed";

		public const string VIDEO_TO_LEVEL_UP_OFFERED = "video_to_level_up_offered";
		public const string VIDEO_TO_LEVEL_UP_ACCEPTED = "video_to_level_up_accepted";

		public const string SPECIAL_OFFER_POPUP = "special_offer_popup";

		public const string FREE_PRIZE_COLLECTED = "free_prize_collected";

		/// <summary>
		/// Settings screen link and toggle events.
		/// </summary>
		public const string EMAIL_FEEDBACK_CLICKED = "email_feedback_clicked";
        public const string FACEBOOK_CLICKED = "facebook_clicked";
        public const string TWITTER_CLICKED = "twitter_clicked";

        public const string SOUND_TOGGLED = "sound_toggled";
        public const string HAPTIC_TOGGLED = "haptic_toggled";


        /// <summary>
        /// Consent popup events: shown, link opened, declined or agreed.
        /// </summary>
        public const string GDPR_POPUP_SHOWN = "gdpr_popup_shown";
        public const string GDPR_LINK_PRESSED = "gdpr_link_pressed";
        public const string GDPR_NO_THANKS_PRESSED = "gdpr_no_thanks_pressed";
        public const string GDPR_I_AGREE_OK_PRESSED = "gdpr_I_agree_ok_pressed";

        public const string VIP_PRESSED = "vip_pressed";
        public const string VIP_SHOWN = "vip_shown";

        public const string MISSION_SWAP = "mission_swap";

        public const string MISSION_COMPLETE = "mission_complete";

        public const string MULTI_PRIZE_AWARDED = "multi_prize_awarded";

        public const string TRAVEL_TO_WORLD = "travel_to_world";

        /// <summary>
        /// AR mode events: end-of-run stats, start, entry, option cycling and lost connection.
        /// </summary>
        public const string AR_GAME_OVER_STATS = "ar_game_over_stats";

        public const string AR_GAME_STARTED = "ar_game_started";
        public const string AR_PRESSED = "ar_pressed";
        public const string AR_NEXT_OPTION = "ar_next_option";
        public const string AR_LOST_CONNECTION = "ar_lost_connection";


    }
}
