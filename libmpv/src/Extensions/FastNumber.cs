/*
 * Converts numeric text into integer and floating-point values by scanning characters directly,
 * and also offers a tolerance comparison for doubles and a rounding-up integer division. The
 * public Parse extension methods pass the string through TrimFast with the quote and space
 * characters, then hand it to a public string overload. That overload returns 0 for null or empty
 * input, and otherwise pins the string and calls the private pointer overload of the same name.
 * Each pointer parser skips leading characters until a digit, or a sign or decimal point where it
 * accepts one, then reads a single run of digits and ignores whatever follows.
 */
using System;
using System.Runtime.CompilerServices;

namespace libmpv.Extensions
{
    public static class FastNumber
    {
        /// <summary>Checks if two double values are almost equal within a margin of 0.001.</summary>
        /// <param name="value1">The first double value.</param>
        /// <param name="value2">The second double value.</param>
        public static bool AboutEquals(this double value1, double value2) => Math.Abs(value1 - value2) <= .001;

        /// <summary>
        /// Truncating division followed by a bump when the remainder is positive. For example,
        /// Ceiling(7, 2) computes 3 with remainder 1 and returns 4, while Ceiling(6, 2) stays 3. A
        /// divisor of zero raises DivideByZeroException from the integer division.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        /// <summary>Divides two numbers and rounds up the result if there is a remainder.</summary>
        /// <param name="dividend">Number to be divided.</param>
        /// <param name="divisor">Number to divide by.</param>
        public static int Ceiling(int dividend, int divisor)
        {
            int quotient = dividend / divisor;

            // if there is a remainder, then round up
            if (dividend % divisor > 0)
                quotient++;

            return quotient;
        }

        #region Method Entries
        /// <summary>
        /// Each entry below trims the raw token with TrimFast before delegating to the matching
        /// string overload. The parsers themselves also skip leading non-digit characters, so a
        /// leading quote left in place would still be passed over.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int ParseInt(this string json) => FastIntParse(json.TrimFast('"', ' '));

        /// <summary>
        /// The comparison with the literal null runs on the untrimmed string, before TrimFast is
        /// applied; anything that does not match goes through the int parser.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int? ParseNullableInt(this string json) => json.EqualsFast("null") ? null : FastIntParse(json.TrimFast('"', ' '));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static uint ParseUInt(this string json) => FastUIntParse(json.TrimFast('"', ' '));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long ParseLong(this string json) => FastLongParse(json.TrimFast('"', ' '));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ulong ParseULong(this string json) => FastULongParse(json.TrimFast('"', ' '));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static short ParseShort(this string json) => FastShortParse(json.TrimFast('"', ' '));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ushort ParseUShort(this string json) => FastUShortParse(json.TrimFast('"', ' '));

        /// <summary>
        /// Reuses the int parser and narrows its result with a cast instead of having a
        /// byte-specific loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte ParseByte(this string json) => (byte)FastIntParse(json.TrimFast('"', ' '));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ParseDouble(this string json) => FastDoubleParse(json.TrimFast('"', ' '));

        /// <summary>
        /// Reaches the double parser through FastFloatParse, so the float is produced by narrowing
        /// a double.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float ParseFloat(this string json) => FastFloatParse(json.TrimFast('"', ' '));
        #endregion

        #region Core Methods
        /// <summary>
        /// Walks a null-terminated buffer. For "ab-42x" it skips 'a' and 'b', sees '-', reads 4
        /// then 2 to build 42, stops at 'x' and returns -42. Only the first run of digits counts,
        /// so "12 34" gives 12.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static int FastIntParse(char* input)
        {
            int number = 0;

            bool isNegative = false;

            char* cursor = input;

            // Stops at the first digit, minus sign or terminator; if it reaches the terminator,
            // the later loops do nothing and 0 is returned.
            while (*cursor != '\0' && (!cursor->IsDigit() && *cursor != '-'))
            {
                cursor++;
            }

            if (*cursor == '-')
            {
                isNegative = true;
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                // Subtracting '0' turns the character code into its digit value, while multiplying
                // by ten shifts the earlier digits one decimal place left.
                number = number * 10 + (*cursor - '0');

                cursor++;
            }

            return isNegative ? number * -1 : number;
        }

        /// <summary>
        /// Has no sign handling: the first loop treats '-' as just another non-digit to skip, so
        /// "-5" yields 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static uint FastUIntParse(char* input)
        {
            uint number = 0;
            char* cursor = input;
            while (*cursor != '\0' && !cursor->IsDigit())
            {
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                number = number * 10 + (uint)(*cursor - '0');

                cursor++;
            }

            return number;
        }

        /// <summary>
        /// Same scan as the int parser, but it accumulates in a long, so values beyond the range of
        /// int can be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static long FastLongParse(char* input)
        {
            long number = 0;

            bool isNegative = false;

            char* cursor = input;
            while (*cursor != '\0' && (!cursor->IsDigit() && *cursor != '-'))
            {
                cursor++;
            }

            if (*cursor == '-')
            {
                isNegative = true;
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                number = number * 10 + (*cursor - '0');

                cursor++;
            }

            return isNegative ? number * -1 : number;
        }

        /// <summary>
        /// Same scan as the uint parser but in a ulong; a leading '-' is likewise skipped rather
        /// than read as a sign.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static ulong FastULongParse(char* input)
        {
            ulong number = 0;
            char* cursor = input;
            while (*cursor != '\0' && !cursor->IsDigit())
            {
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                number = number * 10 + (ulong)(*cursor - '0');

                cursor++;
            }

            return number;
        }

        /// <summary>
        /// Each step casts back to short because arithmetic on short and char operands is carried
        /// out in int.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static short FastShortParse(char* input)
        {
            short number = 0;

            bool isNegative = false;

            char* cursor = input;
            while (*cursor != '\0' && (!cursor->IsDigit() && *cursor != '-'))
            {
                cursor++;
            }

            if (*cursor == '-')
            {
                isNegative = true;
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                number = (short)(number * 10 + (*cursor - '0'));

                cursor++;
            }

            return (short)(isNegative ? number * -1 : number);
        }

        /// <summary>
        /// Same unsigned scan as the uint parser, with each step cast back to ushort for the same
        /// int-arithmetic reason.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static ushort FastUShortParse(char* input)
        {
            ushort number = 0;
            char* cursor = input;
            while (*cursor != '\0' && !cursor->IsDigit())
            {
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                number = (ushort)(number * 10 + (*cursor - '0'));

                cursor++;
            }

            return number;
        }

        /// <summary>
        /// Repeated multiplication using only the whole part of y, and a y of zero or below returns
        /// 1. So Pow(10, 3) is 1000 and Pow(10, 2.7) is 100. The exponent branch below only passes
        /// whole, non-negative counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static double Pow(double x, double y)
        {
            double result = 1;
            if (y <= 0) return 1;
            int wholePower = (int)y;
            for (int i = 0; i < wholePower; i++)
                result *= x;
            return result;
        }

        /// <summary>
        /// Reads the sign, integer part, optional fraction and optional exponent, in that order.
        /// For "-1.25e2", the integer part 1 gives -1; the fraction 25 over divider 100 is then
        /// subtracted, giving -1.25; finally exponent 2 multiplies by Pow(10, 2) for -125.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe static double FastDoubleParse(char* input)
        {
            double number = 0;
            bool isNegative = false;
            double output;
            double decimalNumber;
            char* cursor = input;
            double divider;

            // Also stops at '.', so for ".5" the integer loop reads nothing and the fraction
            // branch supplies 0.5.
            while (*cursor != '\0' && (!cursor->IsDigit() && *cursor != '-' && *cursor != '.'))
            {
                cursor++;
            }

            if (*cursor == '-')
            {
                isNegative = true;
                cursor++;
            }

            while (*cursor != '\0' && cursor->IsDigit())
            {
                number = number * 10 + (*cursor - '0');

                cursor++;
            }

            // The sign is applied to the integer part here, which is why the fraction is later
            // subtracted for negatives: "-1.25" stays -1.25 rather than becoming -0.75.
            output = isNegative ? number * -1 : number;

            if (*cursor != '\0' && *cursor == '.')
            {
                cursor++;

                divider = 1;
                decimalNumber = 0;

                while (*cursor != '\0' && cursor->IsDigit())
                {
                    decimalNumber = decimalNumber * 10 + (*cursor - '0');

                    // The divider grows tenfold per fraction digit, so decimalNumber / divider
                    // places the digits after the point, for example 25 / 100.
                    divider *= 10;

                    cursor++;
                }

                if (isNegative)
                    output -= decimalNumber / divider;
                else
                    output += decimalNumber / divider;
            }

            // Any trailing character other than an exponent marker is ignored, and the value read
            // so far is returned.
            if (*cursor != '\0')
            {
                if (*cursor == 'e' || *cursor == 'E')
                {
                    cursor++;

                    // isNegative is reused here for the exponent's sign; the mantissa's sign is
                    // already folded into output.
                    isNegative = *cursor == '-';

                    if (isNegative || *cursor == '+')
                        cursor++;

                    decimalNumber = 0;

                    while (*cursor != '\0' && cursor->IsDigit())
                    {
                        decimalNumber = 10 * decimalNumber + (*cursor - '0');

                        cursor++;
                    }

                    // A negative exponent divides instead of multiplying, so "2e-3" gives 2 /
                    // 1000.
                    if (isNegative)
                        output /= Pow(10, decimalNumber);
                    else
                        output *= Pow(10, decimalNumber);
                }
            }

            return output;
        }
        #endregion

        #region Support Entries
        /// <summary>
        /// Null or empty strings return 0 without pinning. Otherwise, fixed pins the string so the
        /// pointer stays valid while the parser reads up to the null character that terminates .NET
        /// string data.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static int FastIntParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastIntParse(text);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static uint FastUIntParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastUIntParse(text);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static long FastLongParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastLongParse(text);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static ulong FastULongParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastULongParse(text);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static short FastShortParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastShortParse(text);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static ushort FastUShortParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastUShortParse(text);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static double FastDoubleParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return FastDoubleParse(text);
            }
        }

        /// <summary>
        /// Parses at double precision through the pointer-based double parser and narrows to float
        /// only at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe static float FastFloatParse(string src)
        {
            if (src.IsNullOrEmpty())
                return 0;

            fixed (char* text = src)
            {
                return (float)FastDoubleParse(text);
            }
        }
        #endregion
    }
}
