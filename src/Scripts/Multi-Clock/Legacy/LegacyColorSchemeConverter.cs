/*
 * Parses a colour string of the form prefix{r+g+b+...} and paints sixteen parts of the current
 * clock with its RGB triples in a fixed order. PaintHypnoClockFromString only paints; SaveOldTheme
 * also takes the text before the first brace as a clock identifier and saves the repainted clock
 * through ThemeManager. Both set shared_index just past the brace and read numbers with
 * GetNextIntInString, which advances that shared cursor, so reads must run in order and one parse
 * must finish before another starts.
 */
using UnityEngine;
using System;

namespace MiviRo
{
    /// <summary>
    /// Due to a moderately large change in themes internally, a translator must be used.
    /// To accomplish so, a process must read the old string of colors (ThemeToString) and 
    /// convert them to the new stringt type. Unfortunately, there's a small problem, new
    /// themes only store paint data to do as the name suggests.
    /// 
    /// As a workaround, we'll re-paint the clock using the old values and immediatly recover
    /// the new string. We only need to do this for new color schemes / themes. This class
    /// will allow so. 
    /// Delta-E is unnecessary.
    /// </summary>
    public static class LegacyColorSchemeConverter
    {
        /// <summary>
        /// Read position in the input string, carried between GetNextIntInString calls.
        /// </summary>
        static int shared_index;

        //Due to the way the native code is laid out, it's better to go
        //from here to the native java function rather than the other way around.
        public static void PaintHypnoClockFromString(string input)
        {
            // IndexOf gives -1 when there is no brace, which makes the cursor 0 and starts parsing
            // at the first character.
            shared_index = input.IndexOf("{") + 1;
            Debug.Log(input);
            int R = 0;
            int G = 0;
            int B = 0;

            // Each channel is 0..255 and is divided by 255f for Color's 0..1 range; for example
            // 255+128+0 gives (1, 0.502, 0).
            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            // Groups 0 to 2 each take two colours, for Parts 0 and then 1.
            ClockManager.Instance.ClockCurrent.Groups[0].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[0].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[1].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[1].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[2].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[2].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            // Groups 5, 6, 4 and 3 are painted whole, in the order their colours appear in the
            // string.
            ClockManager.Instance.ClockCurrent.Groups[5].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[6].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[4].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[3].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            // The last six triples go to Group 7's parts in the order 0, 5, 4, 3, 1, 2; reordering
            // any block shifts every later colour onto the wrong part.
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[5].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[4].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[3].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[2].Paint(new Color(R / 255f, G / 255f, B / 255f));
        }

        public static void SaveOldTheme(string input)
        {
            // Unlike the paint-only method, this needs the brace: with none, IndexOf gives -1 and
            // Substring throws.
            string clock_identifier = input.Substring(0,input.IndexOf("{"));
            shared_index = input.IndexOf("{") + 1;
            Debug.Log(input);
            int R = 0;
            int G = 0;
            int B = 0;

            // This sequence matches PaintHypnoClockFromString triple for triple, so a change to
            // one must be made in the other.
            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[0].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[0].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[1].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[1].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[2].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[2].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[5].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[6].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[4].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[3].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[0].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[5].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[4].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[3].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[1].Paint(new Color(R / 255f, G / 255f, B / 255f));

            R = GetNextIntInString(input);
            G = GetNextIntInString(input);
            B = GetNextIntInString(input);
            ClockManager.Instance.ClockCurrent.Groups[7].Parts[2].Paint(new Color(R / 255f, G / 255f, B / 255f));

            // GetCurrentData is read only after all sixteen paints, so the saved theme holds every
            // converted colour.
            ThemeManager.SaveTheme(clock_identifier, ClockManager.Instance.ClockCurrent.GetName(), ClockManager.GetCurrentData(), null, null);
        }

        /// <summary>
        /// Collects characters from shared_index up to the next '+' or '}' and parses them as an
        /// int. On "a{12+7}" with the cursor at 2 it returns 12 and moves to 5; the next call
        /// returns 7 and moves to 7. Reading past the end throws IndexOutOfRangeException, and an
        /// empty or non-numeric chunk makes int.Parse throw.
        /// </summary>
        public static int GetNextIntInString(string s)
        {
            Debug.Log("S: " + s);
            Debug.Log(shared_index);

            string temp = string.Empty;

            while (!s[shared_index].Equals('+') && !s[shared_index].Equals('}'))
            {
                temp += s[shared_index];
                shared_index++;
            }

            Debug.Log(temp);

            // Skips the separator so the next call starts on the next number.
            shared_index++;
            return int.Parse(temp);
        }
    } 
}
