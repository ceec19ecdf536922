/*
 * Describes one vehicle unit as a set of numeric dimensions, axle spacings and per-axle values. It
 * can be read from a whitespace-separated line and written back as fixed-width text. The
 * properties without setters derive the axle count, an effective length, first and second moments
 * of the TS values about the reference point, and per-axle ratios. All of these read the settable
 * values on every call, so they follow any later change to them.
 */
using System;

namespace GARDANIA.VPathCore
{
   public class VehicleUnit
   {
      public double FO { get; set; } = 0.0;

      public double W { get; set; } = 0.0;

      public double Tr { get; set; } = 0.0;

      public double LR { get; set; } = 0.0;

      public double LT { get; set; } = 0.0;

      public double LA { get; set; } = 0.0;

      public double DA1 { get; set; } = 0.0;

      public double DA2 { get; set; } = 0.0;

      public double DA3 { get; set; } = 0.0;

      public double TS1 { get; set; } = 0.0;

      public double TS2 { get; set; } = 0.0;

      public double TS3 { get; set; } = 0.0;

      public double TS4 { get; set; } = 0.0;

      public double AL1 { get; set; } = 0.0;

      public double AL2 { get; set; } = 0.0;

      public double AL3 { get; set; } = 0.0;

      public double AL4 { get; set; } = 0.0;

      public double MTA { get; set; } = 0.0;

      /// <summary>
      /// Counts 1 plus each of DA1, DA2 and DA3 that is positive, stopping at the first one that is
      /// not. The result is therefore 1 to 4. Example: DA1=1.2, DA2=0, DA3=1.5 gives 2, because DA3
      /// is never checked.
      /// </summary>
      public int N_Axles
      {
         get
         {
            int nA=1;
            if (DA1 > 0.00)
            {
               nA++;
            }
            else
            {
               return nA;
            }
            if (DA2 > 0.00)
            {
               nA++;
            }
            else
            {
               return nA;
            }
            if (DA3 > 0.00)
            {
               nA++;
            }

            return nA;
         }
      }
      
      /// <summary>
      /// LA plus half the sum of the spacings in use. Example: LA=2, DA1=1.2, DA2=1.2, DA3=0 gives
      /// 3 axles, so 2 + 2.4/2 = 3.2. Since N_Axles is always 1 to 4, the zero default is never
      /// returned.
      /// </summary>
      public double LEF
      {
         get
         {
            double df = 0.0;
            if (N_Axles == 1)
            {
               df=LA;
            }
            else if(N_Axles==2)
            {
               df=LA+DA1/2.0;
            }
            else if (N_Axles == 3)
            {
               df = LA + (DA1+DA2) / 2.0;
            }
            else if (N_Axles == 4)
            {
               df = LA + (DA1 + DA2 + DA3) / 2.0;
            }

            return df;
         }
      }

      /// <summary>
      /// Sums each axle's TS value times that axle's distance from the reference point, which is LA
      /// plus the spacings before it. TS values past N_Axles are ignored. Example: LA=2, DA1=1.2,
      /// TS1=TS2=10 gives 10*2 + 10*3.2 = 52.
      /// </summary>
      public double CL
      {
         get
         {
            double d = 0.0;
            double d1 = LA;
            double d2 = LA+DA1;
            double d3 = LA+DA1+DA2;
            double d4 = LA+DA1+DA2+DA3;
            if (N_Axles == 1)
            {
               d = TS1 * d1;
            }
            else if (N_Axles == 2)
            {
               d = TS1 * d1;
               d += TS2 * d2;
            }
            else if (N_Axles == 3)
            {
               d = TS1 * d1;
               d += TS2 * d2;
               d += TS3 * d3;
            }
            else if (N_Axles == 4)
            {
               d = TS1 * d1;
               d += TS2 * d2;
               d += TS3 * d3;
               d += TS4 * d4;
            }

            return d;
         }
      }

      /// <summary>
      /// Same as CL but with squared distances. Example: LA=2, DA1=1.2, TS1=TS2=10 gives 10*4 +
      /// 10*10.24 = 142.4.
      /// </summary>
      public double CLS
      {
         get
         {
            double d = 0.0;
            double d1 = LA;
            double d2 = LA + DA1;
            double d3 = LA + DA1 + DA2;
            double d4 = LA + DA1 + DA2 + DA3;
            if (N_Axles == 1)
            {
               d = TS1 * (d1*d1);
            }
            else if (N_Axles == 2)
            {
               d = TS1 * (d1*d1);
               d += TS2 * (d2*d2);
            }
            else if (N_Axles == 3)
            {
               d = TS1 * (d1*d1);
               d += TS2 * (d2*d2);
               d += TS3 * (d3*d3);
            }
            else if (N_Axles == 4)
            {
               d = TS1 * (d1*d1);
               d += TS2 * (d2*d2);
               d += TS3 * (d3*d3);
               d += TS4 * (d4*d4);
            }

            return d;
         }
      }

      public double MU { get; set; } = 0.0;

      public double AB1 { get; set; } = 0.0;

      public double AB2 { get; set; } = 0.0;

      public double AB3 { get; set; } = 0.0;

      public double AB4 { get; set; } = 0.0;

      public double FY1 { get; set; } = 0.0;

      public double FY2 { get; set; } = 0.0;

      public double FY3 { get; set; } = 0.0;

      public double FY4 { get; set; } = 0.0;

      public double FTN { get; set; } = 0.0;

      public double FTL { get; set; } = 0.0;

      public double FTCTP { get; set; } = 0.0;

      /// <summary>
      /// ZM1 to ZM4 scale each AL value by MU. MU is not read by the string constructor, so it
      /// stays 0 unless set.
      /// </summary>
      public double ZM1
      {
         get { return AL1* MU; }
      }

      public double ZM2
      {
         get { return AL2 * MU; }
      }

      public double ZM3
      {
         get { return AL3 * MU; }
      }

      public double ZM4
      {
         get { return AL4 * MU; }
      }

      /// <summary>
      /// CMZ1 to CMZ4 divide by ZM. With ZM at zero, double division gives NaN for a zero TS and
      /// infinity otherwise, and no exception is thrown.
      /// </summary>
      public double CMZ1
      {
         get { return TS1 / ZM1; }
      }

      public double CMZ2
      {
         get { return TS2 / ZM2; }
      }

      public double CMZ3
      {
         get { return TS3 / ZM3; }
      }

      public double CMZ4
      {
         get { return TS4 / ZM4; }
      }

      public VehicleUnit()
      {
         FO = 0.0;
         W = 0.0;
         Tr = 0.0;
         LR = 0.0;
         LT = 0.0;
         LA = 0.0;
         DA1 = 0.0;
         DA2 = 0.0;
         DA3 = 0.0;
         TS1 = 0.0;
         TS2 = 0.0;
         TS3 = 0.0;
         TS4 = 0.0;
         AL1 = 0.0;
         AL2 = 0.0;
         AL3 = 0.0;
         AL4 = 0.0;
         MTA = 0.0;
         MU = 0.0;
         AB1 = 0.0;
         AB2 = 0.0;
         AB3 = 0.0;
         AB4 = 0.0;
         FY1 = 0.0;
         FY2 = 0.0;
         FY3 = 0.0;
         FY4 = 0.0;
         FTN = 0.0;
         FTL = 0.0;
         FTCTP = 0.0;
      }
      /// <summary>
      /// Splits on spaces and drops empty runs, so any amount of spacing is accepted. At least 18
      /// tokens are needed, or an IndexOutOfRangeException follows. double.Parse uses the current
      /// culture and throws on a token that is not a number. MU, AB, FY and FT values keep their
      /// 0.0 initializers.
      /// </summary>
      public VehicleUnit(string str)
      {                //Read from string
         char[] delimiters = new char[] { ' ' };
         var data = str.Trim().Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
         FO = double.Parse(data[0]);
         W = double.Parse(data[1]);
         Tr = double.Parse(data[2]);
         LR = double.Parse(data[3]);
         LT = double.Parse(data[4]);
         LA = double.Parse(data[5]);
         DA1 = double.Parse(data[6]);
         DA2 = double.Parse(data[7]);
         DA3 = double.Parse(data[8]);
         TS1 = double.Parse(data[9]);
         TS2 = double.Parse(data[10]);
         TS3 = double.Parse(data[11]);
         TS4 = double.Parse(data[12]);
         AL1 = double.Parse(data[13]);
         AL2 = double.Parse(data[14]);
         AL3 = double.Parse(data[15]);
         AL4 = double.Parse(data[16]);
         // The eighteenth value is read in degrees and stored in radians.
         MTA = Utility.Degrees2Radians(double.Parse(data[17]));
      }

      /// <summary>
      /// Writes the first seventeen values in the constructor's order, each right-aligned in 10
      /// characters with at most two decimals and separated by two spaces. MTA is not written.
      /// </summary>
      public string ToText()
      {
         return string.Format("{0,10:0.##}", FO) + "  " + string.Format("{0,10:0.##}", W) + "  " + string.Format("{0,10:0.##}", Tr) + "  " + string.Format("{0,10:0.##}", LR) + "  " + string.Format("{0,10:0.##}", LT) + "  " + string.Format("{0,10:0.##}", LA) + "  " + string.Format("{0,10:0.##}", DA1) + "  " + string.Format("{0,10:0.##}", DA2) + "  " + string.Format("{0,10:0.##}", DA3) + "  " + string.Format("{0,10:0.##}", TS1) + "  " + string.Format("{0,10:0.##}", TS2) + "  " + string.Format("{0,10:0.##}", TS3) + "  " + string.Format("{0,10:0.##}", TS4) + "  " + string.Format("{0,10:0.##}", AL1) + "  " + string.Format("{0,10:0.##}", AL2) + "  " + string.Format("{0,10:0.##}", AL3) + "  " + string.Format("{0,10:0.##}", AL4);
      }

      /// <summary>
      /// Column names in the same order as ToText.
      /// </summary>
      public string ToText_Header()
      {
         return "FO" + "          W" + "          Tr" + "          LR" + "          LT" + "          LA" + "          DA1" + "          DA2" + "          DA3" + "          TS1" + "          TS2" + "          TS3" + "          TS4" + "          AL1" + "          AL2" + "          AL3" + "          AL4";
      }
   }
}
