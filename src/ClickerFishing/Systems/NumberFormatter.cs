/*
 * Turns decimal, float and long values into short localized strings, and turns a count of seconds
 * into a localized day, hour, minute and second string. For values of 1000 or more, each
 * FormatNumber overload reads the digit string. GetImportantFigureCount splits off the leading
 * group of one to three digits, the next two digits become the fraction, and the suffix key from
 * the matching GetSuffix overload is appended after Language.Get looks it up. Smaller values use a
 * grouped number format instead. Every GetSuffix overload indexes the shared suffixes table by the
 * number of thousands groups it counts.
 */
using System;
using System.Text;
using UnityEngine;

namespace ClickerFishing.Systems
{
    public static class NumberFormatter
    {
        /// <summary>
        /// Shortens the number with a suffix for each thousand.  (e.g. 1500 becomes 1.50 with the thousand suffix)
        /// </summary>
        /// <param name="number"></param>
        /// <returns>string</returns>
        public static string FormatNumber(decimal number)
        {
            string mod = string.Empty;

            // charLength counts integer digits only, so 1500.75 floors to 1500 and gives a length
            // of 4.
            decimal floor = decimal.Floor(number);
            int charLength = floor.ToString().Length;

            int probablyIdx = 0;

            if (number >= 1000)
            {
                // Worked example: 1500.75 has length 4 and a leading group of 1, so firstNum is
                // "1", secondNum is "50" and the result is 1.50 plus the thousand suffix; 1234567
                // gives "1.23" plus the million suffix. The remaining digits are cut off, not
                // rounded.
                probablyIdx = GetImportantFigureCount(charLength);
                string firstNum = number.ToString().Substring(0, probablyIdx);
                string secondNum = number.ToString().Substring(probablyIdx, 2);
                // GetSuffix returns a localization key, and Language.Get turns it into the suffix
                // that is shown.
                string suffix = Language.Get(GetSuffix(number));

                mod = firstNum + "." + secondNum + suffix;
            }
            else
            {
                // Below 1000 the N0 format writes a whole number with the culture's group
                // separator.
                mod = string.Format(number.ToString("N0"), new object[0]);
            }

            return mod;
        }

        /// <summary>
        /// Returns how many digits form the leading thousands group of a number that has length
        /// digits. The counter cycles 1, 2, 3 as each extra digit is added, which equals ((length -
        /// 1) mod 3) + 1. Lengths 4, 5, 6 and 7 give 1, 2, 3 and 1. A length of 1 or less gives 0
        /// because the loop never runs.
        /// </summary>
        private static int GetImportantFigureCount(int length)
        {
            int important = 0;

            int counter = 1;
            for (int i = 1; i < length; i++)
            {
                counter++;

                if (counter > 3)
                {
                    counter = 1;
                }

                important = counter;
            }

            return important;
        }

        /// <summary>
        /// Picks the suffixes index for a decimal. The three fixed thresholds are checked from
        /// largest down and set index 9 or 8 directly. Otherwise the loop multiplies compareNum by
        /// 1000 and counts each step until compareNum passes number. For example, 2,500,000 stops
        /// when compareNum reaches 1,000,000,000, at index 2, the million key.
        /// </summary>
        private static string GetSuffix(decimal number)
        {
            string suffix = string.Empty;
            int suffixIdx = 0;

            decimal compareNum = (decimal)1000;

            if (number >= new decimal(268435456, 1042612833, 542101086, false, 0))
            {
                suffixIdx = 9;
            }
            else if (number >= new decimal(-402653184, -1613725636, 54210108, false, 0))
            {
                suffixIdx = 9;
            }
            else if (number >= new decimal(-469762048, -590869294, 5421010, false, 0))
            {
                suffixIdx = 8;
            }
            else if (number >= compareNum)
            {
                // The value built here is a stop marker. The catch below assigns it when
                // multiplying overflows, and this condition then ends the loop. The step that
                // overflowed still adds one to suffixIdx.
                while (compareNum != new decimal(-1, -1, -1, false, 0) && number >= compareNum)
                {
                    try
                    {
                        compareNum *= new decimal(1000);
                    }
                    catch (OverflowException e)
                    {
                        // Decimal multiplication throws OverflowException when the result leaves
                        // the decimal range, so the warning is logged and the marker ends the
                        // loop.
                        Debug.LogWarning("NumberFormatter: " + e.Message);

                        compareNum = new decimal(-1, -1, -1, false, 0);
                    }

                    suffixIdx++;
                }
            }

            // Values under 1000 keep index 0, the Suffix_None key.
            suffix = suffixes[suffixIdx];

            return suffix;
        }

        /// <summary>
        /// Shortens the number with a suffix for each thousand.  (e.g. 1500 becomes 1.50 with the thousand suffix)
        /// </summary>
        /// <param name="number"></param>
        /// <returns>string</returns>
        public static string FormatNumber(float number)
        {
            string mod = string.Empty;

            // Flooring through double and formatting with F0 gives the integer digits as plain
            // text with no exponent. For example, 1234567.8 yields "1234567", and the split below
            // reads only those digits.
            string floor = Math.Floor((double)number).ToString("F0");
            int charLength = floor.Length;

            int probablyIdx = 0;

            if (number >= 1000)
            {
                probablyIdx = GetImportantFigureCount(charLength);
                String firstNum = floor.Substring(0, probablyIdx);
                String secondNum = floor.Substring(probablyIdx, 2);
                String suffix = Language.Get(GetSuffix(number));

                mod = firstNum + "." + secondNum + suffix;
            }
            else
            {
                // Below 1000 the N1 format keeps one decimal place, so 12.34 shows as 12.3.
                mod = string.Format(number.ToString("N1"), new object[0]);
            }

            return mod;
        }

        /// <summary>
        /// Counts thousands by growing compareNum as a double. For example, 2500 passes 1000 once,
        /// compareNum becomes 1,000,000, and the loop stops at index 1, the thousand key.
        /// </summary>
        private static string GetSuffix(float number)
        {
            string suffix = string.Empty;
            int suffixIdx = 0;

            double compareNum = 1000;

            if (number >= compareNum)
            {
                while (number >= compareNum)
                {
                    compareNum *= 1000f;
                    suffixIdx++;
                }
            }

            suffix = suffixes[suffixIdx];

            return suffix;
        }

        public static string FormatNumber(long number)
        {
            string mod = string.Empty;

            // Only values of 1000 or more reach the split, so this digit string has no sign or
            // fraction in front of the digits it cuts.
            int charLength = number.ToString().Length;

            int probablyIdx = 0;

            if (number >= 1000)
            {
                probablyIdx = GetImportantFigureCount(charLength);
                String firstNum = number.ToString().Substring(0, probablyIdx);
                String secondNum = number.ToString().Substring(probablyIdx, 2);
                String suffix = Language.Get(GetSuffix(number));

                mod = firstNum + "." + secondNum + suffix;
            }
            else
            {
                mod = string.Format(number.ToString("N0"), new object[0]);
            }

            return mod;
        }

        private static string GetSuffix(long number)
        {
            string suffix = string.Empty;
            int suffixIdx = 0;

            long compareNum = 1000;

            if (number >= compareNum)
            {
                while (number >= compareNum)
                {
                    // Dividing the local copy, instead of growing a comparison value, cannot
                    // overflow. For example, 1,500,000 becomes 1500 and then 1, giving index 2.
                    number /= 1000;
                    suffixIdx++;
                }
            }

            suffix = suffixes[suffixIdx];

            return suffix;
        }

        /// <summary>
        /// Localization keys indexed by the number of thousands groups, with index 0 for values
        /// under 1000.
        /// </summary>
        private static string[] suffixes = { "Suffix_None", "Suffix_Thousand", "Suffix_Million", "Suffix_Billion", "Suffix_Trillion", "Suffix_Quadrillion", "Suffix_Quintillion", "Suffix_Sextillion", "Suffix_Septillion", "Suffix_Octillion", "Suffix_Nonillion" };

        /// <summary>
        /// digits caps how many nonzero units are shown, largest first. A unit that is zero is
        /// skipped and does not use up any of the budget.
        /// </summary>
        public static string FormatTimeLeft(float secondsLeft, int digits = 3)
        {
            // The int cast drops fractional seconds. For example, 90061.9 becomes 1 day, 1 hour, 1
            // minute and 1 second, and with the default of 3 only day, hour and minute are shown.
            TimeSpan t = new TimeSpan(0, 0, (int)secondsLeft);

            int days = t.Days;
            int hours = t.Hours;
            int minutes = t.Minutes;
            int seconds = t.Seconds;

            StringBuilder sb = new StringBuilder();

            // Zero, a value under one second, or a negative value leaves every part at zero or
            // below, so "-" is returned.
            if (days > 0 || hours > 0 || minutes > 0 || seconds > 0)
            {
                if (days > 0)
                {
                    sb.Append(days);
                    sb.Append(Language.Get("Suffix_Day") + " ");
                    digits--;
                }

                if (hours > 0 && digits > 0)
                {
                    sb.Append(hours);
                    sb.Append(Language.Get("Suffix_Hour") + " ");
                    digits--;
                }

                if (minutes > 0 && digits > 0)
                {
                    sb.Append(minutes);
                    sb.Append(Language.Get("Suffix_Minute") + " ");
                    digits--;
                }

                // Seconds is the last unit, so this step does not decrement digits.
                if (seconds > 0 && digits > 0)
                {
                    sb.Append(seconds);
                    sb.Append(Language.Get("Suffix_Second") + " ");
                }

                sb.Length--; // Get rid of last space

                return sb.ToString();
            }
            else
            {
                return "-";
            }
        }
    }
}
