/*
 * Holds fixed RGB palettes for the player's hat, shirt, pants and moustache, and picks a random
 * entry from any one of them. InitializeLists must run before GetRandomColor, because the four
 * lists stay null until then; Player.Init calls it. Each call builds new lists from the static
 * color fields, so calling it again replaces the entries rather than duplicating them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    public static class PlayerColorConfig
    {
        /// <summary>
        /// InitializeLists fills these with copies of the fields below. Because Color is a struct,
        /// reassigning a field afterward has no effect on a list until InitializeLists runs again.
        /// </summary>
        public static List<Color> hatColors;
        public static List<Color> shirtColors;
        public static List<Color> pantsColors;
        public static List<Color> moustacheColors;

        #region Hats Config
        /// <summary>
        /// Every component is in Color's 0–1 range, and every entry is fully opaque.
        /// </summary>
        public static Color hatGreen = new Color(0.31f, 0.72f, 0.17f, 1);
        public static Color hatTeal = new Color(0.17f, 0.83f, 0.55f, 1);
        public static Color hatBlue = new Color(0.2f, 0.49f, 0.9f, 1);
        public static Color hatPink = new Color(0.96f, 0.39f, 0.88f, 1);
        public static Color hatRed = new Color(0.81f, 0.16f, 0.17f, 1);
        public static Color hatOrange = new Color(1, 0.41f, 0, 1);
        public static Color hatYellow = new Color(1, 0.83f, 0, 1);
        #endregion

        #region Shirt Config
        public static Color shirtRed = new Color(0.81f, 0.22f, 0.15f, 1);
        public static Color shirtYellow = new Color(1, 0.73f, 0, 1);
        public static Color shirtGreen = new Color(0.49f, 0.77f, 0.17f, 1);
        public static Color shirtTeal = new Color(0.13f, 0.78f, 0.63f, 1);
        public static Color shirtBlue = new Color(0.1f, 0.58f, 0.88f, 1);
        public static Color shirtPurple = new Color(0.57f, 0.4f, 1, 1);
        public static Color shirtPink = new Color(1, 0.51f, 0.93f, 1);
        public static Color shirtGrey = new Color(0.62f, 0.64f, 0.65f, 1);
        public static Color shirtBlack = new Color(0.25f, 0.29f, 0.25f, 1);
        #endregion

        #region Pants Config
        public static Color pantsLightGrey = new Color(0.77f, 0.77f, 0.77f, 1);
        public static Color pantsMediumGrey = new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color pantsDarkGrey = new Color(0.22f, 0.22f, 0.22f, 1);
        public static Color pantsGreen = new Color(0.32f, 0.57f, 0.28f, 1);
        public static Color pantsBrown = new Color(0.5f, 0.36f, 0.27f, 1);
        public static Color pantsBlue = new Color(0.22f, 0.37f, 0.5f, 1);
        #endregion

        #region Moustache Config
        public static Color moustacheBrown = new Color(0.39f, 0.21f, 0.12f, 1);
        public static Color moustacheLightBrown = new Color(0.76f, 0.39f, 0.22f, 1);
        public static Color moustacheOrange = new Color(0.84f, 0.3f, 0.07f, 1);
        #endregion

        #region Methods
        public static void InitializeLists()
        {
            hatColors = new List<Color>();
            shirtColors = new List<Color>();
            pantsColors = new List<Color>();
            moustacheColors = new List<Color>();
            // List order follows the field order, giving 7 hats, 9 shirts, 6 pants and 3
            // moustaches.
            hatColors.Add(hatGreen);
            hatColors.Add(hatTeal);
            hatColors.Add(hatBlue);
            hatColors.Add(hatPink);
            hatColors.Add(hatRed);
            hatColors.Add(hatOrange);
            hatColors.Add(hatYellow);

            shirtColors.Add(shirtRed);
            shirtColors.Add(shirtYellow);
            shirtColors.Add(shirtGreen);
            shirtColors.Add(shirtTeal);
            shirtColors.Add(shirtBlue);
            shirtColors.Add(shirtPurple);
            shirtColors.Add(shirtPink);
            shirtColors.Add(shirtGrey);
            shirtColors.Add(shirtBlack);

            pantsColors.Add(pantsLightGrey);
            pantsColors.Add(pantsMediumGrey);
            pantsColors.Add(pantsDarkGrey);
            pantsColors.Add(pantsGreen);
            pantsColors.Add(pantsBrown);
            pantsColors.Add(pantsBlue);

            moustacheColors.Add(moustacheBrown);
            moustacheColors.Add(moustacheLightBrown);
            moustacheColors.Add(moustacheOrange);
        }

        /// <summary>
        /// Picks uniformly at random. Integer Random.Range excludes its upper bound, so with 7 hat
        /// colors the index falls in 0–6. ColorType.Null, or any value without a case, returns
        /// Color.clear, which is fully transparent.
        /// </summary>
        public static Color GetRandomColor(ColorType type)
        {
            Color color =Color.clear;
            switch (type)
            {
                case ColorType.Hat:
                    // i is declared in this case but scoped to the whole switch, so the later
                    // cases reuse it.
                    int i = UnityEngine.Random.Range(0, hatColors.Count);
                    color = hatColors[i];
                    break;
                case ColorType.Shirt:
                    i = UnityEngine.Random.Range(0, shirtColors.Count);
                    color = shirtColors[i];
                    break;
                case ColorType.Pants:
                    i = UnityEngine.Random.Range(0, pantsColors.Count);
                    color = pantsColors[i];
                    break;
                case ColorType.Moustache:
                    i = UnityEngine.Random.Range(0, moustacheColors.Count);
                    color = moustacheColors[i];
                    break;
            }
            return color;
        }
        #endregion
        /// <summary>
        /// Null is the default value and selects no palette.
        /// </summary>
        public enum ColorType
        {
            Null,
            Hat,
            Shirt,
            Pants,
            Moustache

        }
    }
}
