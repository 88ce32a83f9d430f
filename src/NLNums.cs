namespace ZalviTo;

using System;

/// <summary>
/// 2014-10-20 class - Various tools for numbers
/// </summary>
public class NLNums {

    static public int AbsInt(int number) {
        // For int.MinValue the negation overflows and the value stays negative.
        if (number < 0) number *= -1;
        return number;
    }

    static public float AbsFloat(float number) {
        if (number < 0.0f) number *= -1f;
        return number;
    }

    static public byte IntToByte(int cislo) {
        if (cislo < 0) return 0;
        // Anything above 254 returns 255, so 255 comes back as itself.
        if (cislo > 0xfe) return 0xff;
        return (byte)cislo;
    }

    /// <summary>
    /// Degrees per radian (180 / pi); divide by it for radians and multiply for degrees.
    /// </summary>
    public const float Pi180 = 57.295776f;

    /// <summary>
    /// Stupne na radian
    /// </summary>
    static public float ToRadF(float stupne) {
        return stupne / Pi180;
    }

    /// <summary>
    /// Convert rad to deg.
    /// </summary>
    /// <param name="rad">The rad.</param>
    /// <rev>4.0.8</rev>
    static public float ToDeg(float rad) {
        return rad * Pi180;
    }

    /// <summary>
    /// Calculate of average value. When count items is smaller than 1 than result is total_value / 1 (not own total value).
    /// </summary>
    /// <param name="total_value">The total_value (sum of items added to one value).</param>
    /// <param name="count_items">The count_items.</param>
    static public int ComputeAve(int total_value, int count_items) {
        // A count below 1 counts as 1, so the total itself is returned: ComputeAve(7, 0) gives 7.
        if (count_items < 1) count_items = 1;
        // The cast drops the fraction toward zero: 7 / 2 gives 3 and -7 / 2 gives -3.
        return (int)((double)total_value / (double)count_items);
    }

    /// <summary>
    /// Orezava cislo do daneho rozmedzia (vr. hranic). Vracia orezane cislo.
    /// </summary>
    /// <param name="cislo">The cislo.</param>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    static public int ClampInt(int cislo, int min, int max) {
        ClampInt(ref cislo, min, max);
        return cislo;
    }

    /// <summary>
    /// Orezava cislo do daneho rozmedzia (vr. hranic). Vracia info, ci bolo cislo orezane.
    /// </summary>
    /// <param name="cislo">The cislo.</param>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    static public bool ClampInt(ref int cislo, int min, int max) {
        // min is checked first, so when min > max every input below min returns min.
        if (cislo < min) {
            cislo = min;
            return true;
        }

        if (cislo > max) {
            cislo = max;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Orezava cislo do daneho rozmedzia (vr. hranic). Vracia info, ci bolo cislo orezane.
    /// </summary>
    /// <param name="cislo">The cislo.</param>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    static public bool ClampFloat(ref float cislo, float min, float max) {
        if (cislo < min) {
            cislo = min;
            return true;
        }

        if (cislo > max) {
            cislo = max;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Orezava cislo do daneho rozmedzia (vr. hranic). Vracia orezane cislo.
    /// </summary>
    /// <param name="cislo">The cislo.</param>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    static public float ClampFloat(float cislo, float min, float max) {
        ClampFloat(ref cislo, min, max);
        return cislo;
    }

    public static bool ClampDecimal(ref decimal cislo, decimal min, decimal max) {
        if (cislo < min) {
            cislo = min;
            return true;
        }

        if (cislo > max) {
            cislo = max;
            return true;
        }

        return false;
    }

    public static decimal ClampDecimal(decimal cislo, decimal min, decimal max) {
        ClampDecimal(ref cislo, min, max);
        return cislo;
    }

    public static bool ClampDouble(ref double cislo, double min, double max) {
        if (cislo < min) {
            cislo = min;
            return true;
        }

        if (cislo > max) {
            cislo = max;
            return true;
        }

        return false;
    }

    public static double ClampDouble(double cislo, double min, double max) {
        ClampDouble(ref cislo, min, max);
        return cislo;
    }

    public static bool ClampByte(ref byte cislo, byte min, byte max) {
        if (cislo < min) {
            cislo = min;
            return true;
        }

        if (cislo > max) {
            cislo = max;
            return true;
        }

        return false;
    }

    public static byte ClampByte(byte cislo, byte min, byte max) {
        ClampByte(ref cislo, min, max);
        return cislo;
    }

    public static bool ClampDateTime(ref DateTime datum, DateTime min, DateTime max) {
        if (datum < min) {
            datum = min;
            return true;
        }

        if (datum > max) {
            datum = max;
            return true;
        }

        return false;
    }

    public static DateTime ClampDateTime(DateTime datum, DateTime min, DateTime max) {
        ClampDateTime(ref datum, min, max);
        return datum;
    }

    public static bool ClampDateTime(ref DateTime datum, int minDay, int minMonth, int minYear, int maxDay, int maxMonth, int maxYear) {
        // The argument order is day, month, year; invalid parts throw ArgumentOutOfRangeException.
        return ClampDateTime(ref datum, new DateTime(minYear, minMonth, minDay), new DateTime(maxYear, maxMonth, maxDay));
    }

    public static DateTime ClampDateTime(DateTime datum, int minDay, int minMonth, int minYear, int maxDay, int maxMonth, int maxYear) {
        return ClampDateTime(datum, new DateTime(minYear, minMonth, minDay), new DateTime(maxYear, maxMonth, maxDay));
    }
    /// <summary>
    /// Get percent. If total is 0, get 0%, or if counItems > totalItems, then total is counItems and get 100%.
    /// </summary>
    public static int GetPercent(int cast, int total, bool borders) {
        // A total of zero or less always gives 0, even with borders off.
        if (total <= 0) {
            return 0;
        }

        // The value is cut toward zero: 1 of 3 gives 33. With borders off, 150 of 100 gives 150.
        int res = (int)((cast * 100f) / total);

        if (borders) {
            if (res < 0) res = 0;
            if (res > 100) res = 100;
        }

        return res;
    }

    public static int GetPercent(int cast, int total) {
        return GetPercent(cast, total, true);
    }

    public static string GetAutoBytes(long bytes, int decPlaces = 1) {
        return NLTexts.GetAutoBytes(bytes, decPlaces);
    }

    /// <summary>
    /// Multiplies the int. and round to integer.
    /// </summary>
    /// <param name="cislo">The cislo.</param>
    /// <param name="koef">The koef.</param>
    /// <rev>2014-03-28</rev>
    /// <rev>4.1.3.1</rev>
    public static int IntMultiply(int cislo, float koef) {
        // Multiplying by koef and cutting the fraction toward zero: 10 * 0.25 gives 2.
        if (koef == 0) return 0;

        return (int)(cislo * koef);
    }
} // class NLNums
