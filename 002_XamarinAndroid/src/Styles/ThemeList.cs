/*
 * Defines the fixed catalogue of 26 accent options. Each option pairs a stored key with a
 * localised title, a hex colour and two Android style ids, ThemeMainActivity and
 * ThemeSecondActivity. GetAccentList rebuilds the list on every call and reads each title from
 * Application.Context resources. GetAccentDictionaries turns that list into a table from key to
 * style id. ThemeHelper looks entries up by Value, so Value is the identity that must stay stable
 * and unique, while Title may differ by locale.
 */
using System;
using System.Collections.Generic;
using Android.App;
using R = XamarinAndroid.Resource;
namespace XamarinAndroid.Styles
{
    public class ThemeList
    {
        public ThemeList()
        {
        }

        /// <summary>
        /// Maps each accent's Value to the style id of the requested variant: isMain picks
        /// ThemeMainActivity, otherwise ThemeSecondActivity. For example, with isMain true the key
        /// 'Mint' maps to XamarinAndroid_DarkMint_Main. Each call builds a new list and a new
        /// dictionary.
        /// </summary>
        public static Dictionary<string, int> GetAccentDictionaries(bool isMain = false)
        {
            Dictionary<string, int> accentDictionaries = new Dictionary<string, int>();
            var themeList = GetAccentList();
            foreach (AccentModel accentModel in themeList)
            {
                // Dictionary.Add throws on a repeated key, so two entries sharing a Value would
                // make this method fail rather than overwrite one another.
                accentDictionaries.Add(accentModel.Value, isMain ? accentModel.ThemeMainActivity : accentModel.ThemeSecondActivity);
            }
            return accentDictionaries;
        }

        /// <summary>
        /// Creates a new list on each call, so changes a caller makes do not carry over. Its order
        /// is the order of the Add calls below, and every call reads 26 strings from resources.
        /// </summary>
        public static List<AccentModel> GetAccentList()
        {
            List<AccentModel> themeLists = new List<AccentModel>();
            // 'Default' is also the key ThemeHelper uses when no accent preference is stored. Its
            // two styles are the same ones ThemeHelper returns when a key is not found.
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_default), Value = "Default", Color = "#3380FF", ThemeSecondActivity = R.Style.XamarinAndroid_Default, ThemeMainActivity = R.Style.XamarinAndroid_Default_Main });
            // Entries from here through 'Sienna' use the XamarinAndroid_Dark* style pairs. Each
            // main id is the secondary style name with a _Main suffix.
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_mint), Value = "Mint", Color = "#76be2f", ThemeSecondActivity = R.Style.XamarinAndroid_DarkMint, ThemeMainActivity = R.Style.XamarinAndroid_DarkMint_Main });
            // Keys and style names need not agree: 'Lilac' uses the DarkPlum styles.
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_lilac), Value = "Lilac", Color = "#720d5d", ThemeSecondActivity = R.Style.XamarinAndroid_DarkPlum, ThemeMainActivity = R.Style.XamarinAndroid_DarkPlum_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_blue), Value = "Blue", Color = "#0000FF", ThemeSecondActivity = R.Style.XamarinAndroid_DarkBlue, ThemeMainActivity = R.Style.XamarinAndroid_DarkBlue_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_navy), Value = "Navy", Color = "#000080", ThemeSecondActivity = R.Style.XamarinAndroid_DarkNavy, ThemeMainActivity = R.Style.XamarinAndroid_DarkNavy_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_olive), Value = "Olive", Color = "#808000", ThemeSecondActivity = R.Style.XamarinAndroid_DarkOlive, ThemeMainActivity = R.Style.XamarinAndroid_DarkOlive_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_orangered), Value = "OrangeRed", Color = "#ff4500", ThemeSecondActivity = R.Style.XamarinAndroid_DarkOrangeRed, ThemeMainActivity = R.Style.XamarinAndroid_DarkOrangeRed_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_palevioletred), Value = "PaleVioletRed", Color = "#db7093", ThemeSecondActivity = R.Style.XamarinAndroid_DarkPaleVioletRed, ThemeMainActivity = R.Style.XamarinAndroid_DarkPaleVioletRed_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_medium_violet), Value = "MediumVioletRed", Color = "#c71585", ThemeSecondActivity = R.Style.XamarinAndroid_DarkMediumVioletRed, ThemeMainActivity = R.Style.XamarinAndroid_DarkMediumVioletRed_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_maroon), Value = "Maroon", Color = "#800000", ThemeSecondActivity = R.Style.XamarinAndroid_DarkMaroon, ThemeMainActivity = R.Style.XamarinAndroid_DarkMaroon_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_slateblue), Value = "SlateBlue", Color = "#6a5acd", ThemeSecondActivity = R.Style.XamarinAndroid_DarkSlateBlue, ThemeMainActivity = R.Style.XamarinAndroid_DarkSlateBlue_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_seagreen), Value = "SeaGreen", Color = "#2e8b57", ThemeSecondActivity = R.Style.XamarinAndroid_DarkSeaGreen, ThemeMainActivity = R.Style.XamarinAndroid_DarkSeaGreen_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_sienna), Value = "Sienna", Color = "#a0522d", ThemeSecondActivity = R.Style.XamarinAndroid_DarkSienna, ThemeMainActivity = R.Style.XamarinAndroid_DarkSienna_Main });
            // From here through 'DarkRed' the pairs are XamarinAndroid_MediumDark* styles. Here
            // the title comes from str_cyan while the stored key is 'DarkCyan'.
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_cyan), Value = "DarkCyan", Color = "#008b8b", ThemeSecondActivity = R.Style.XamarinAndroid_MediumDarkCyan, ThemeMainActivity = R.Style.XamarinAndroid_MediumDarkCyan_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_golden), Value = "DarkGoldenrod", Color = "#b8860b", ThemeSecondActivity = R.Style.XamarinAndroid_MediumDarkGoldenrod, ThemeMainActivity = R.Style.XamarinAndroid_MediumDarkGoldenrod_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_mediumdarkgreen), Value = "DarkGreen", Color = "#006400", ThemeSecondActivity = R.Style.XamarinAndroid_MediumDarkGreen, ThemeMainActivity = R.Style.XamarinAndroid_MediumDarkGreen_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_darkorange), Value = "DarkOrange", Color = "#ff8c00", ThemeSecondActivity = R.Style.XamarinAndroid_MediumDarkOrange, ThemeMainActivity = R.Style.XamarinAndroid_MediumDarkOrange_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_darkorchid), Value = "DarkOrchid", Color = "#9932cc", ThemeSecondActivity = R.Style.XamarinAndroid_MediumDarkOrchid, ThemeMainActivity = R.Style.XamarinAndroid_MediumDarkOrchid_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_darkred), Value = "DarkRed", Color = "#8b0000", ThemeSecondActivity = R.Style.XamarinAndroid_MediumDarkRed, ThemeMainActivity = R.Style.XamarinAndroid_MediumDarkRed_Main });
            // The remaining seven entries use the XamarinAndroid_Light* style pairs.
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_chocolate), Value = "Chocolate", Color = "#d2691e", ThemeSecondActivity = R.Style.XamarinAndroid_LightChocolate, ThemeMainActivity = R.Style.XamarinAndroid_LightChocolate_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_blueviolet), Value = "BlueViolet", Color = "#8a2be2", ThemeSecondActivity = R.Style.XamarinAndroid_LightBlueViolet, ThemeMainActivity = R.Style.XamarinAndroid_LightBlueViolet_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_brown), Value = "Brown", Color = "#a52a2a", ThemeSecondActivity = R.Style.XamarinAndroid_LightBrown, ThemeMainActivity = R.Style.XamarinAndroid_LightBrown_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_hotpink), Value = "HotPink", Color = "#ff69b4", ThemeSecondActivity = R.Style.XamarinAndroid_LightHotPink, ThemeMainActivity = R.Style.XamarinAndroid_LightHotPink_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_darkslate), Value = "DarkSlateGray", Color = "#2f4f4f", ThemeSecondActivity = R.Style.XamarinAndroid_LightDarkSlateGray, ThemeMainActivity = R.Style.XamarinAndroid_LightDarkSlateGray_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_dodgerblue), Value = "DodgerBlue", Color = "#1e90ff", ThemeSecondActivity = R.Style.XamarinAndroid_LightDodgerBlue, ThemeMainActivity = R.Style.XamarinAndroid_LightDodgerBlue_Main });
            themeLists.Add(new() { Title = Application.Context.Resources.GetString(R.String.str_gold), Value = "Gold", Color = "#ffd700", ThemeSecondActivity = R.Style.XamarinAndroid_LightGold, ThemeMainActivity = R.Style.XamarinAndroid_LightGold_Main });

            // The Color strings are in #RRGGBB form, which is the form Color.ParseColor in
            // ThemeHelper.GetAccentColor reads.
            return themeLists;
        }
    }
}
