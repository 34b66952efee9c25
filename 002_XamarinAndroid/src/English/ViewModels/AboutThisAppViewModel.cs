/*
 * Holds the fixed values shown on an about screen. The app name and title come from Android string
 * resources and the version comes from BasicAppInfo. The publisher, description and link strings
 * are hard-coded. Everything is set once in the constructor, and the properties stay settable.
 */
using System;
using System.Drawing;
using System.Text;
using Android.Basic.Helpers;
using Android.Content;
using XamarinAndroid;


namespace English.ViewModels
{
    public class AboutThisAppViewModel
    {
        /// <summary>
        /// Used only by the constructor, for the resource lookups and the version query.
        /// </summary>
        readonly Context context;
        bool _isMoreInfoVisible;
        public AboutThisAppViewModel(Context c)
        {

            context = c;
            AppName = context.Resources.GetString(Resource.String.app_name);
            Title = context.Resources.GetString(Resource.String.about);
            Publisher = "MeltaLia Studio";
            AppVersion = BasicAppInfo.GetVersionName(context);
            AboutText = "English dictionary application is free offline dictionary. ";


            Privacy = "http://myapppolicy.com/app/englishdictionaryplus";
            NewtonsoftWeb = "http://www.newtonsoft.com/json";
            Plugin_InAppBilling = "https://jamesmontemagno.github.io/InAppBillingPlugin/";
            XamarinEssentials = "https://docs.microsoft.com/en-us/xamarin/essentials/";
        }



        public string Title { get; set; }
        public string AppName { get; set; }
        public string Publisher { get; set; }
        public string AppVersion { get; set; }
        public string AboutText { get; set; }
        public string Privacy { get; set; }
        public string Plugin_InAppBilling { get; set; }
        public string NewtonsoftWeb { get; set; }
        public string XamarinEssentials { get; set; }
        /// <summary>
        /// Not set by the constructor, so it keeps the default Color value until something assigns
        /// it.
        /// </summary>
        public System.Drawing.Color TextColor { get; set; }

        /// <summary>
        /// Raises no change event, so code that displays this value must read it again after it
        /// changes.
        /// </summary>
        public bool IsMoreInfoVisible
        {
            get { return _isMoreInfoVisible; }
            set
            {
                _isMoreInfoVisible = value;
            }
        }
    }
}
