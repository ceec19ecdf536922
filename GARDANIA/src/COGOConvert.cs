using System;
using System.Globalization;
using System.Text;

namespace GARDANIA
{
    public class COGOConvert
    {
        public static double Radians2DecimalDegrees(double radians)
        {
            return (radians * 180.0 / Math.PI);
        }

        public static double DecimalDegrees2Radians(double decimalDegrees)
        {
            return decimalDegrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Brings a bearing into 0..360 degrees or 0..2pi radians by whole turns, e.g. -30 becomes
        /// 330 and 370 becomes 10. A value exactly equal to a full turn stays as it is. NaN or
        /// infinity makes the loops never finish.
        /// </summary>
        public static double NormaliseBearing(double bearing, GARDANIA.COGOConstants.AngularUnits units)
        {
            double units360 = 360.0;
            switch (units)
            {
                case (COGOConstants.AngularUnits.DecimalDegrees):
                    units360 = 360.0;
                    break;
                case (COGOConstants.AngularUnits.Radians):
                    units360 = 2.0 * Math.PI;
                    break;
            }

            while (bearing < 0)
            {
                bearing = bearing + units360;
            }

            while (bearing > units360)
            {
                bearing = bearing - units360;
            }

            return bearing;
        }

        /// <summary>
        /// Parses DMS text, normalises it and writes it back with symbols and five decimal places
        /// of seconds; parse errors are rethrown unchanged.
        /// </summary>
        public static string NormaliseBearing(string bearing)
        {
            try
            {
                double b = DMS2Radians(bearing);

                b = NormaliseBearing(b, COGOConstants.AngularUnits.Radians);

                return Radians2DMS(b, COGOConstants.formatDMS.symbols);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        ///  converts decimal degrees to a string representation in degrees, minutes and seconds to a specified
        ///  number of decimal places
        /// </summary>
        /// <param name="decimalDegrees"></param>
        /// <param name="format"></param>
        /// <param name="decimalPlaces"></param>
        /// <returns>string</returns>
        public static string DecimalDegrees2DMS(double decimalDegrees, GARDANIA.COGOConstants.formatDMS format = COGOConstants.formatDMS.spaces, int decimalPlaces = 5)
        {
            // Works on the absolute value and adds the sign back only to the degrees, so -10.5
            // gives "-10 30 00.00000". Between 0 and -1 the degrees print as 0 and the sign is
            // lost.
            double degrees = Math.Abs(Math.Truncate(decimalDegrees));
            double fracDegs = (Math.Abs(decimalDegrees) - degrees) * 60.0;
            double minutes = 0.0;
            double seconds = 0.0;
            // Carries a minutes value within Tolerance of 60 into the degrees, so the output never
            // shows 60 minutes from rounding noise.
            if ((60.0 - fracDegs) < GARDANIA.COGOConstants.Tolerance)
            {
                //sixty to within tolerance
                degrees = degrees + 1.0;
                minutes = 0.0;
                seconds = 0.0;
            }
            else
            {
                minutes = Math.Truncate(fracDegs);
                seconds = (fracDegs - minutes) * 60.0;
                // Carries 60 seconds into the minutes in the same way; that can give 60 minutes,
                // which is not carried on into the degrees.
                if ((60.0 - seconds) < GARDANIA.COGOConstants.Tolerance)
                {
                    //sixty seconds to within tolerance
                    minutes = minutes + 1.0;
                    seconds = 0.0;
                }
            }

            string degreeSymbol = format == COGOConstants.formatDMS.symbols ? COGOConstants.symDegrees() : " ";
            string minuteSymbol = format == COGOConstants.formatDMS.symbols ? COGOConstants.symMinutes() : " ";
            string secondSymbol = format == COGOConstants.formatDMS.symbols ? COGOConstants.symSeconds() : "";

            // Inserts decimalPlaces zeros after "00." so the seconds print with that many
            // decimals, e.g. 2 gives {0:00.00}. Uses the current culture, so the decimal separator
            // can differ.
            StringBuilder secondFormat = new StringBuilder("{0:00.}");
            secondFormat.Insert(6, "0", decimalPlaces);

            StringBuilder angleString = new StringBuilder();
            angleString.AppendFormat("{0:0}", degrees * Math.Sign(decimalDegrees));
            angleString.Append(degreeSymbol);
            angleString.AppendFormat("{0:00}", minutes);
            angleString.Append(minuteSymbol);
            angleString.AppendFormat(secondFormat.ToString(), seconds);
            angleString.Append(secondSymbol);
            return angleString.ToString();
        }
        public static string Radians2DMS(double radians, GARDANIA.COGOConstants.formatDMS format = COGOConstants.formatDMS.spaces, int decimalPlaces = 5)
        {
            return GARDANIA.COGOConvert.DecimalDegrees2DMS(GARDANIA.COGOConvert.Radians2DecimalDegrees(radians), format, decimalPlaces);
        }
        /// <summary>
        /// a bearing can appear in the form
        /// Degrees, Minutes, Seconds
        /// e,g.
        /// 334 14' 2.247371" or 334 14 2.247371
        /// Alternatively the format may use degree/minute/second symbols (&deg;    &#39;   &quot;)
        /// the result is normalised to the range 0 to 360 decimal degrees
        /// </summary>
        /// <param name="DMS"></param>
        /// <returns></returns>
        public static double DMS2DecimalDegrees(string DMS)
        {
            // Marks become spaces before splitting; a bare mark such as ' with no following space
            // is not replaced and makes the piece fail the number check.
            DMS = DMS.Replace(COGOConstants.symDegrees(), " ");
            DMS = DMS.Replace(COGOConstants.symMinutes(), " ");
            DMS = DMS.Replace(COGOConstants.symSeconds(), " ");
            // An empty separator array splits on any whitespace.
            string[] parts = DMS.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
            if (!(parts.Length == 3))
            {
                //unexpected number of parts
                string message = "Unexpected format for bearing - Degrees minutes seconds" + Environment.NewLine
                    + "e.g. use 322º 45' 37.36244\" or e.g. 322 45 37.36244";
                throw new ArgumentException(message);
            }

            if (!(IsNumeric(parts[0]) && IsNumeric(parts[1])) || !IsNumeric(parts[2]))
            {
                //unexpected format
                string message = "Unexpected data found - Degrees minutes seconds" + Environment.NewLine
                    + "e.g. use 322º 45' 37.36244\" or e.g. 322 45 37.36244";
                throw new ArgumentException(message);

            }

            // Degrees and minutes must be whole; this checks only for '.', and a leading '.' at
            // index 0 gets through.
            if ((parts[0].IndexOf(".") > 0 || (parts[1].IndexOf(".") > 0)))
            {
                //unexpected format
                string message = "Unexpected data found - Degrees minutes seconds" + Environment.NewLine
                    + "Degrees and minutes parts must be whole numbers";
                throw new ArgumentException(message);
            }

            //convert
            double degrees = Convert.ToDouble(parts[0], CultureInfo.InvariantCulture);
            // The sign comes from the degrees part alone and applies to the whole value, so
            // "-0 30 0" gives -0.5, wrapped to 359.5.
            int sign = (parts[0].StartsWith("-") ? -1 : 1);
            double minutes = Convert.ToDouble(parts[1], CultureInfo.InvariantCulture);
            double seconds = Convert.ToDouble(parts[2], CultureInfo.InvariantCulture);

            //validate
            if ((minutes < 0.0 || minutes > 60.0 || seconds < 0.0) || seconds > 60.0)
            {
                //unexpected data
                string message = "Unexpected data found - Degrees minutes seconds" + Environment.NewLine
                    + "Minutes and seconds must be in the range =>0 and =<60";
                throw new ArgumentException(message);

            }
            // Example: "334 14 2.247371" gives 334 + 14/60 + 2.247371/3600, about 334.23396.
            // Negative results are wrapped into 0..360.
            return NormaliseBearing((Math.Abs(degrees) + minutes / 60.0 + seconds / (60.0 * 60.0)) * sign, COGOConstants.AngularUnits.DecimalDegrees);
        }
        /// <summary>
        /// Returns a double value for the angle in radians between 0 and 2pi
        /// </summary>
        /// <param name="DMS"></param>
        /// <returns></returns>
        public static double DMS2Radians(string DMS)
        {
            try
            {
                return DecimalDegrees2Radians(DMS2DecimalDegrees(DMS));
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Function to determine whether a string is a valid number or not.
        /// </summary>
        /// <param name="Expression"></param>
        /// <returns></returns>
        static private bool IsNumeric(System.Object Expression)
        {

            // NumberStyles.Any also accepts thousands separators, currency symbols and brackets.
            return double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo, out _);
        }




        /// <summary>
        /// Swaps between a bearing, measured clockwise from north, and a maths angle, measured
        /// anticlockwise from east. The same formula, 2.5pi minus the value, works both ways.
        /// Example: 0 gives pi/2 and pi/2 gives 0. C# % keeps the sign, so inputs above 2.5pi give
        /// negative results.
        /// </summary>
        private static double ToFromBearingAngle(double radians)
        {

            return (Math.PI * 2.5 - radians) % (2 * Math.PI);
        }
        public static double AngleToBearing(double radians)
        {


            return ToFromBearingAngle(radians);


        }
        public static double BearingToAngle(double radians)
        {
            return ToFromBearingAngle(radians);
        }




        /// <summary>
        /// Writes the exact decimal value of the stored binary double with no rounding, e.g. 0.1
        /// gives 0.1000000000000000055511151231257827...
        /// </summary>
        public static string ToExactString(double d)
        {
            if (double.IsPositiveInfinity(d)) return "+Infinity";
            else if (double.IsNegativeInfinity(d)) return "-Infinity";
            else if (double.IsNaN(d)) return "NaN";
            else
            {
                // Translate the double into sign, exponent and mantissa.
                long bits = BitConverter.DoubleToInt64Bits(d);
                bool negative = (bits < 0);
                // Takes the 11-bit exponent and the 52-bit fraction apart; the sign is the top
                // bit, which is why a negative long means a negative number.
                int exponent = (int)((bits >> 52) & 0x7ffL);
                long mantissa = bits & 0xfffffffffffffL;

                // Subnormal numbers; exponent is effectively one higher,
                // but there's no extra normalisation bit in the mantissa
                if (exponent == 0)
                {
                    exponent++;
                }
                // Normal numbers; leave exponent as it is but add extra
                // bit to the front of the mantissa
                else
                {
                    mantissa = mantissa | (1L << 52);
                }

                // Bias the exponent. It's actually biased by 1023, but we're
                // treating the mantissa as m.0 rather than 0.m, so we need
                // to subtract another 52 from it.
                exponent -= 1075;

                // Both zeros give "0", so negative zero loses its sign.
                if (mantissa == 0) return "0";

                /* Normalize */
                while ((mantissa & 1) == 0)
                {    /*  i.e., Mantissa is even */
                    mantissa >>= 1;
                    exponent++;
                }

                /* Construct a new decimal expansion with the mantissa */
                ArbitraryDecimal ad = new ArbitraryDecimal(mantissa);

                // If the exponent is less than 0, we need to repeatedly
                // divide by 2 - which is the equivalent of multiplying by
                // 5 and dividing by 10.
                if (exponent < 0)
                {
                    // Each halving is a times-5 step followed by one decimal shift, since x/2 =
                    // 5x/10.
                    for (int i = 0; i < -exponent; i++)
                        ad.MultiplyBy(5);
                    ad.Shift(-exponent);
                }
                // Otherwise, we need to repeatedly multiply by 2
                else
                {
                    for (int i = 0; i < exponent; i++)
                        ad.MultiplyBy(2);
                }

                // Finally, return the string with an appropriate sign
                if (negative) return "-" + ad.ToString();
                else return ad.ToString();
            }
        }

        /// <summary>
        /// Exact decimal built from single digits, so growth is limited only by memory.
        /// </summary>
        private class ArbitraryDecimal
        {
            /// <summary>
            /// Digits in <i>little</i>-endian order
            /// </summary>
            byte[] digits;
            /// <summary>
            /// decimalPoint specifies the number to be multiplied
            /// by 10 ^ -decimalPoint - or to put it another way,
            /// how far the decimal point is from the right of the
            /// number. If decimalPoint is 0, the decimal point is at
            /// the far right of the number; if it is 2 the number is
            /// shifted right by two decimal places, and so on.
            /// </summary>
            int decimalPoint = 0;

            internal ArbitraryDecimal(long x)
            {
                string tmp = x.ToString(CultureInfo.InvariantCulture);
                digits = new byte[tmp.Length];
                for (int i = 0; i < tmp.Length; i++)
                    digits[i] = (byte)(tmp[i] - '0');
                Normalize();
            }

            /// <summary>
            /// Multiplies the current value by the given amount,
            /// which should be in the range 0..10.
            /// </summary>
            internal void MultiplyBy(int amount)
            {
                // One extra leading cell holds any carry; each amount must stay at 10 or below for
                // the digit bytes to stay valid.
                byte[] newDigits = new byte[digits.Length + 1];
                for (int i = digits.Length - 1; i >= 0; i--)
                {
                    int resultDigit = digits[i] * amount + newDigits[i + 1];
                    newDigits[i] = (byte)(resultDigit / 10);
                    newDigits[i + 1] = (byte)(resultDigit % 10);
                }
                if (newDigits[0] != 0)
                {
                    digits = newDigits;
                }
                else
                {
                    // No carry, so the extra leading zero is dropped and the old array is kept.
                    Array.Copy(newDigits, 1, digits, 0, digits.Length);
                }
                Normalize();
            }

            internal void Shift(int amount)
            {
                decimalPoint += amount;
            }

            /// <summary>
            /// Trims leading and trailing zeros; trailing ones are moved into decimalPoint so the
            /// value stays the same.
            /// </summary>
            internal void Normalize()
            {
                int first;
                for (first = 0; first < digits.Length; first++)
                    if (digits[first] != 0) break;
                int last;
                for (last = digits.Length - 1; last >= 0; last--)
                    if (digits[last] != 0) break;

                if (first == 0 && last == digits.Length - 1) return;

                byte[] tmp = new byte[last - first + 1];
                for (int i = 0; i < tmp.Length; i++) tmp[i] = digits[i + first];
                decimalPoint -= (digits.Length - (last + 1));
                digits = tmp;
            }

            /// <summary>
            /// Converts the value to a proper decimal string representation.
            /// </summary>
            public override string ToString()
            {
                char[] digitString = new char[digits.Length];
                for (int i = 0; i < digits.Length; i++)
                    digitString[i] = (char)(digits[i] + '0');

                // Simplest case - nothing after the decimal point,
                // and last real digit is non-zero, eg value=35
                if (decimalPoint == 0)
                {
                    return new string(digitString);
                }
                // Fairly simple case - nothing after the decimal
                // point, but some 0s to fill in, eg value=350
                if (decimalPoint < 0)
                {
                    return new string(digitString) +
                        new string('0', -decimalPoint);
                }
                // Nothing before the decimal point, eg 0.035
                if (decimalPoint >= digitString.Length)
                {
                    return "0." +
                        new string('0', (decimalPoint - digitString.Length)) +
                        new string(digitString);
                }
                // Most complicated case - part of the string comes
                // before the decimal point, part comes after it,
                // eg 3.5
                return new string(digitString, 0, digitString.Length - decimalPoint) +
                    "." +
                    new string(digitString, digitString.Length - decimalPoint,
                                decimalPoint);
            }

        }

    }
}
