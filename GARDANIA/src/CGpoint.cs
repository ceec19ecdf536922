/*
 * Holds a point with X, Y and an optional Z, and prints it as labelled lines to one decimal place,
 * leaving Z out while it keeps its default.
 */
using System.Text;

namespace GARDANIA
{
    public class CGpoint
    {

        private double x;
        private double y;
        private double z;
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public double Z
        {
            get { return z; }
            set { z = value; }
        }

        public CGpoint()
        {
            x = 0.0D;
            y = 0.0D;
            // -999 marks Z as unset; ToString prints Z only when it is above this value.
            z = -999;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("X=");
            sb.AppendFormat("{0:0.0}", x);
            sb.AppendLine();
            sb.Append("Y=");
            sb.AppendFormat("{0:0.0}", y);
            // A point that keeps the default Z prints just two lines, e.g. "X=0.0" and "Y=0.0".
            if (z > -999)
            {
                sb.AppendLine();
                sb.Append("Z=");
                sb.AppendFormat("{0:0.0}", z);
            }
            return sb.ToString();
        }
    }
}
