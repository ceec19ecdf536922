/*
 * Holds a plain X, Y pair and prints it as one comma-separated text value.
 */
using System.Text;

namespace GARDANIA
{
    public class CGpoint2D
    {

        private double x;
        private double y;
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

        public CGpoint2D()
        {
            x = 0.0D;
            y = 0.0D;
        }

        public CGpoint2D(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The long run of '#' lets X show all its significant decimals without trailing zeros,
            // and Y uses the default format, so (1.5, 2) gives "1.5,2".
            sb.AppendFormat("{0:0.#####################################################},{1}", X, Y);
            return sb.ToString();
        }
    }
}
