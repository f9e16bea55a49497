/*
 * Holds built-in English texts for the interface, keyed by string ids, and hands them out through
 * a single lookup. Comments group the keys by screen area: general labels and error messages, then
 * the main menu, the toolbar and each sub menu. GetDefaultLang is the only way to read them. An
 * unknown key returns StringExtensions.Empty instead of throwing, so callers always receive some
 * value to display.
 */
using System.Collections.Generic;
using libmpv.Extensions;

namespace belreren.Language
{
    public static class DefaultLanguage
    {
        /// <summary>
        /// Built once, when the class is first used, and never changed afterwards. The initializer
        /// calls Add for each pair, so a repeated key would throw during type initialization, and
        /// every later lookup would fail with TypeInitializationException. Keys use the default
        /// ordinal, case-sensitive comparer, so a lookup must match the spelling exactly. Some
        /// values carry formatting: lbl_asklogout has a {0} slot for string.Format, wrapped in the
        /// XML entity &amp;quot;, and the add-new description embeds \n to break onto two lines.
        /// </summary>
        private static readonly Dictionary<string, string> DictLanguage = new Dictionary<string, string>
        {
            //general
            { "lbl_cancel", "Cancel" },
            { "lbl_ok", "OK" },
            { "lbl_lanuguage_changed", "TV player language was changed" },
            { "lbl_waiting", "Please wait..." },
            { "lbl_username", "Username" },
            { "lbl_password", "Password" },
            { "lbl_status", "Status" },
            { "lbl_expire", "Expiration date" },
            { "lbl_maxconnection", "Max connections" },
            { "lbl_connections", "Current connections" },
            { "lbl_login", "Login" },
            { "lbl_asklogout", "Are you sure you want to logout profile &quot;{0}&quot;?" },
            { "lbl_fetch_epg", "Fetching EPG..." },
            { "lbl_season", "S" },
            { "lbl_episode", "EST" },
            { "lbl_err_connection_failed", "Connection failed! Please try again" },
            { "lbl_err_uri_incorrect", "Server URI is incorrect." },
            { "lbl_err_username_password_incorrect", "Username/Password is incorrect." },
            { "lbl_err_username_required", "Username is required." },
            { "lbl_err_password_required", "Password is required." },
            { "lbl_remove_fav_ask", "Are you sure you want to clear your Favouites?" },
            { "lbl_remove_hide_ask", "Are you sure you want to clear your Hidden items list?" },
            { "lbl_remove_history_ask", "Are you sure you want to clear your playback History?" },
            //menu
            { "menu_btn_playlist", "Profile(s)" },
            { "menu_btn_menu", "Main Menu" },
            { "menu_btn_section", "Sections" },
            { "menu_btn_home", "Home" },
            { "menu_btn_live", "Live" },
            { "menu_btn_movie", "Movies" },
            { "menu_btn_series", "Series" },
            { "menu_btn_replay", "Catchup" },
            { "menu_btn_favourite", "Favourites" },
            { "menu_btn_history", "History" },
            { "menu_btn_hide", "Hidden items" },
            { "menu_btn_setting", "Setting" },
            { "menu_btn_channel_number", "Channel Number" },
            { "menu_btn_channel_address", "Channel Adress" },
            //toolbar
            { "toolbar_btn_list", "Channel List" },
            { "toolbar_btn_fullscreen", "Fullscreen" },
            { "toolbar_btn_showpreview", "Show Preview" },
            { "toolbar_btn_hidepreview", "Hide Preview" },
            //sub menu playlists
            { "submenu_playlists_btn_addnew", "Add New" },
            { "submenu_playlists_btn_addnew_desc", "Press Left arrow key to\ngo to Main Menu" },
            { "submenu_playlists_btn_logout", "Logout" },
            { "submenu_playlists_btn_logout_desc", "Remove Profile from Menu" },
            //sub menu live
            { "submenu_live_btn_favourites", "Favourites" },
            { "submenu_live_btn_category", "Category List" },
            { "submenu_live_btn_recent", "Recently Watched" },
            { "submenu_live_btn_settings", "Settings" },
            { "submenu_live_btn_clearsettings", "Clear Settings" },
            //sub menu content
            { "submenu_content_btn_sort_default", "Sorting: Original" },
            { "submenu_content_btn_sort_toggle", "Sorting" },
            { "submenu_content_btn_sort_asc", "Sorting: A to Z" },
            { "submenu_content_btn_sort_desc", "Sorting: Z to A" },
            { "submenu_content_btn_favourites", "Favourites" },
            { "submenu_content_btn_category", "Category List" },
            { "submenu_content_btn_settings", "Settings" },
            { "submenu_content_btn_clearsettings", "Clear Settings" },
            //sub menu favourites
            { "submenu_favourites_btn_all", "All" },
            { "submenu_favourites_btn_live", "Live" },
            { "submenu_favourites_btn_movies", "Movies" },
            { "submenu_favourites_btn_series", "Series" },
            { "submenu_favourites_btn_clear", "Clear Favourites" },
            //sub menu history
            { "submenu_history_btn_all", "All" },
            { "submenu_history_btn_live", "Live" },
            { "submenu_history_btn_movies", "Movies" },
            { "submenu_history_btn_series", "Series" },
            { "submenu_history_btn_episodes", "Episodes" },
            { "submenu_history_btn_clear", "Clear History" },
            //sub menu hidden items
            { "submenu_hide_btn_clear", "Clear Hidden items" },
            //sub menu setting
            { "submenu_setting_btn_tmdb", "TMDB Apikey" }
        };

        /// <summary>
        /// A null key makes TryGetValue throw ArgumentNullException, which is not caught here.
        /// </summary>
        public static string GetDefaultLang(string key)
        {
            // Example: "menu_btn_live" gives "Live", while an id absent from the table gives
            // StringExtensions.Empty.
            return DictLanguage.TryGetValue(key, out var value) ? value : StringExtensions.Empty;
        }
    }
}
