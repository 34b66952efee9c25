/*
 * Holds the app's dark-mode flag and accent choice in static state. Both are loaded from
 * Xamarin.Essentials Preferences and resolved through ThemeList into style ids, an icon drawable
 * id and a Color. RaiseEvent on the shared Current instance updates that state and fires
 * ThemeChanged. The Get methods reload the preferences and overwrite IsDark, AccentValue,
 * AccentName, AccentColor and the last computed result in Value.
 */
using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Xamarin.Essentials;
namespace XamarinAndroid.Styles
{
    public class ThemeHelper
    {
        private ThemeHelper()
        {
        }

        const string _defaultTheme = "Default";
        public const string AccentKey = "accentKey";
        public const string ThemeKey = "themeKey";
        public static Color AccentColor { get; private set; }

        public static bool IsDark { get; set; }
        public static string AccentValue { get; set; }
        public static string AccentName { get; set; }
		public static int ThemeDrawableId { get; set; }
		public static object Value { get; set; }

        public static Color TextColor()
        {
            if (IsDark == false)
                return Color.Black;

            return Color.White;
        }

        public event EventHandler<object> ThemeChanged;
        /// <summary>
        /// The constructor is private, so ThemeChanged subscribers and RaiseEvent callers all share
        /// this one instance.
        /// </summary>
        public static ThemeHelper Current { get; } = new();

        /// <summary>
        /// Accepts a bool for dark mode or a string accent key. Any other type is ignored, and a
        /// null value throws on GetType. A bool equal to the current IsDark raises nothing.
        /// </summary>
        public void RaiseEvent(object value)
        {
            if (value.GetType() == typeof(bool))
            {
                var isDark = (bool)value;
                if (isDark != IsDark)
                {
                    IsDark = isDark;
                    ThemeChanged?.Invoke(this, isDark);
                }
            }
            else if (value.GetType() == typeof(string) && value.ToString() != AccentKey)
            {
                // A string equal to the AccentKey constant itself is skipped. Any other string
                // becomes the accent and is announced even if it has not changed.
                AccentValue = value.ToString();
                ThemeChanged?.Invoke(this, value);
            }
        }

        public static int GetMainActivityThemeDrawable()
        {
            IsDark = Preferences.Get(ThemeKey,false);
			Value = IsDark;

			if (IsDark)
				ThemeDrawableId = Resource.Drawable.ic_moon_on;
			else
				ThemeDrawableId = Resource.Drawable.ic_moon;


			return ThemeDrawableId;
        }

        public static Color GetThemeTextColor()
        {
            if (IsDark)
                return Color.White;
            return Color.Black;
        }

        /// <summary>
        /// app colors theme
        /// </summary>
        public static int GetApplicationColorStyle(bool isMainActivity = false)
        {
            var list = ThemeList.GetAccentList();
            int id = 0;
            string accent = Preferences.Get(AccentKey, _defaultTheme);
            string accentValue = accent.ToString();
            AccentValue = accentValue;
            // The stored key has to match some entry's Value, because the index from FindIndex is
            // used directly.
            AccentName = list[list.FindIndex(value => value.Value == AccentValue)].Title;
            AccentColor = GetAccentColor();
            var dict = ThemeList.GetAccentDictionaries(isMainActivity);
            // Looks the key up in the main or secondary style table. An unknown key falls through
            // to the default styles below.
            if (dict.TryGetValue(accentValue, out id))
            {
                Value = id;
                return id;
            }
            var data = isMainActivity ? Resource.Style.XamarinAndroid_Default_Main : Resource.Style.XamarinAndroid_Default;
            Value = data;
            return data;
        }
        public static Color GetAccentColor()
        {
            var list = ThemeList.GetAccentList();
            string accent = Preferences.Get(AccentKey, _defaultTheme);
            var accentModel = list.Where(p => p.Value == accent).FirstOrDefault();
            var color = Color.ParseColor(accentModel.Color);
            return color;
        }
    }
}
