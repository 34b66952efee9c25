/*
 * Picks a random named color from one of two fixed lists, a darker set and a lighter set. Both
 * methods draw from one shared Random and map the drawn number to a color through a switch, so
 * each color in a list is equally likely. The lists are written out as cases, so changing a list
 * also means changing the range passed to Next.
 */
using Android.Graphics;
using System;

namespace Android.Basic.Helpers
{
    public static class ColorHelper
    {
        /// <summary>
        /// One instance for the class: creating a new Random on each call could seed several in
        /// quick succession alike and return the same color repeatedly.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// Returns one of 48 colors, each with chance 1 in 48.
        /// </summary>
        public static Color GetRandomDarkColor()
        {
            // Every path through the switch assigns a color, so this value only gives the variable
            // its type.
            var rndColor = Color.IndianRed;
            // Next(1, 49) excludes its upper bound, so it returns 1 to 48, one entry per case.
            switch (random.Next(1, 49))
            {
                case 1: rndColor = Color.Navy; break;
                case 2: rndColor = Color.MidnightBlue; break;
                case 3: rndColor = Color.Olive; break;
                case 4: rndColor = Color.OrangeRed; break;
                case 5: rndColor = Color.OliveDrab; break;
                case 6: rndColor = Color.PaleVioletRed; break;
                case 7: rndColor = Color.MediumVioletRed; break;
                case 8: rndColor = Color.Maroon; break;
                case 9: rndColor = Color.MediumBlue; break;
                case 10: rndColor = Color.YellowGreen; break;
                case 11: rndColor = Color.Purple; break;
                case 12: rndColor = Color.Red; break;
                case 13: rndColor = Color.SlateBlue; break;
                case 14: rndColor = Color.RoyalBlue; break;
                case 15: rndColor = Color.Salmon; break;
                case 16: rndColor = Color.SeaGreen; break;
                case 17: rndColor = Color.Sienna; break;
                case 18: rndColor = Color.SaddleBrown; break;
                case 19: rndColor = Color.Crimson; break;
                case 20: rndColor = Color.DarkCyan; break;
                case 21: rndColor = Color.DarkGoldenrod; break;
                case 22: rndColor = Color.DarkGreen; break;
                case 23: rndColor = Color.DarkMagenta; break;
                case 24: rndColor = Color.DarkOliveGreen; break;
                case 25: rndColor = Color.DarkOrange; break;
                case 26: rndColor = Color.DarkOrchid; break;
                case 27: rndColor = Color.DarkRed; break;
                case 28: rndColor = Color.CornflowerBlue; break;
                case 29: rndColor = Color.Chocolate; break;
                case 30: rndColor = Color.Blue; break;
                case 31: rndColor = Color.BlueViolet; break;
                case 32: rndColor = Color.Brown; break;
                case 33: rndColor = Color.DarkSlateBlue; break;
                case 34: rndColor = Color.DarkBlue; break;

                case 35: rndColor = Color.HotPink; break;

                case 36: rndColor = Color.IndianRed; break;
                case 37: rndColor = Color.Indigo; break;
                case 38: rndColor = Color.DarkSlateGray; break;
                case 39: rndColor = Color.Green; break;
                case 40: rndColor = Color.DarkViolet; break;

                case 41: rndColor = Color.DeepPink; break;
                case 42: rndColor = Color.DeepSkyBlue; break;
                case 43: rndColor = Color.DodgerBlue; break;
                case 44: rndColor = Color.Firebrick; break;
                case 45: rndColor = Color.Fuchsia; break;
                case 46: rndColor = Color.Goldenrod; break;
                case 47: rndColor = Color.Gold; break;
                // Last drawable case: adding a color needs case 49 here and the bound in Next
                // raised to 50, since the upper bound is exclusive.
                case 48: rndColor = Color.ForestGreen; break;
                default: rndColor = Color.IndianRed; break;
            }
            // Draws are independent, so two calls in a row return the same color about 1 time in
            // 48.
            return rndColor;
        }

        /// <summary>
        /// Returns one of 37 light colors, drawn from the same Random as the dark list.
        /// </summary>
        public static Color GetRandomLightColor()
        {
            var rndColor = Color.MistyRose;
            // Next(1, 38) returns 1 to 37, one entry per case below.
            switch (random.Next(1, 38))
            {
                case 1: rndColor = Color.Moccasin; break;
                case 2: rndColor = Color.NavajoWhite; break;
                case 3: rndColor = Color.PaleGoldenrod; break;
                case 4: rndColor = Color.PaleGreen; break;
                case 5: rndColor = Color.PaleTurquoise; break;
                case 6: rndColor = Color.MediumSpringGreen; break;
                case 7: rndColor = Color.LightSkyBlue; break;
                case 8: rndColor = Color.LightSteelBlue; break;
                case 9: rndColor = Color.LightYellow; break;
                case 10: rndColor = Color.MediumTurquoise; break;
                case 11: rndColor = Color.Linen; break;
                case 12: rndColor = Color.MediumAquamarine; break;
                case 13: rndColor = Color.PapayaWhip; break;
                case 14: rndColor = Color.Tan; break;
                case 15: rndColor = Color.Thistle; break;
                case 16: rndColor = Color.Wheat; break;
                case 17: rndColor = Color.Turquoise; break;
                case 18: rndColor = Color.PeachPuff; break;
                case 19: rndColor = Color.SkyBlue; break;
                case 20: rndColor = Color.Pink; break;
                case 21: rndColor = Color.Plum; break;
                case 22: rndColor = Color.PowderBlue; break;
                case 23: rndColor = Color.RosyBrown; break;
                case 24: rndColor = Color.LightSalmon; break;
                case 25: rndColor = Color.LightGreen; break;
                case 26: rndColor = Color.LightPink; break;
                case 27: rndColor = Color.Aqua; break;
                case 28: rndColor = Color.Aquamarine; break;
                case 29: rndColor = Color.Bisque; break;
                case 30: rndColor = Color.Coral; break;
                case 31: rndColor = Color.BurlyWood; break;
                case 32: rndColor = Color.CadetBlue; break;
                case 33: rndColor = Color.DarkTurquoise; break;
                case 34: rndColor = Color.Khaki; break;
                case 35: rndColor = Color.Lavender; break;
                case 36: rndColor = Color.LavenderBlush; break;
                // Adding a color here needs case 38 and the bound in Next raised to 39.
                case 37: rndColor = Color.LightBlue; break;

                default: rndColor = Color.Coral; break;
            }
            // A repeat on the next call has chance 1 in 37.
            return rndColor;
        }
    }
}
