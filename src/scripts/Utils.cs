/*
 * Truncates a number's text to a set count of decimals without rounding; text with no dot, or with
 * too few digits, comes back unchanged.
 */
using UnityEngine;

public class Utils : MonoBehaviour {
    public static string DecimalChop(string str, int decimalPlaces) {
        if(decimalPlaces == 0) {
            if(str.IndexOf(".") != -1)
                return str.Substring(0, str.IndexOf("."));
        }
        else {
            // With 2 places, "3.14159" is cut after index 1 + 2, giving "3.14".
            if(str.IndexOf(".") != -1 && str.Length >= str.IndexOf(".") + decimalPlaces + 1)
                return str.Substring(0, str.IndexOf(".") + decimalPlaces + 1);
        }

        return str;
    }

    public static string DecimalChop(string str) { return DecimalChop(str, 2); }
    public static string DecimalChop(float f) { return DecimalChop(f.ToString(), 2); }
}
