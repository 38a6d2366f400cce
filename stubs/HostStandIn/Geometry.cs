// Stand-in for the host application's geometry API: a direction read from its text form.
using System;
using System.Globalization;

namespace Aveva.Pdms.Geometry
{
    /// <summary>
    /// A unit direction (east, north, up), from text such as "E", "-N", "U" or "Y 45 Z".
    /// </summary>
    public class Direction
    {
        private Direction(double east, double north, double up)
        {
            double length = Math.Sqrt(east * east + north * north + up * up);
            East = east / length;
            North = north / length;
            Up = up / length;
        }

        public double East { get; }

        public double North { get; }

        public double Up { get; }

        /// <summary>
        /// Reads X, Y, Z (or E, N, U), W, S, D, each reversed by a leading "-", and "A angle B":
        /// A turned towards B by angle degrees.
        /// </summary>
        public static Direction Create(string text)
        {
            string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            double[] a = Axis(words[0]);
            if (words.Length == 3)
            {
                double angle = double.Parse(words[1], CultureInfo.InvariantCulture) * Math.PI / 180.0;
                double[] b = Axis(words[2]);
                for (int i = 0; i < 3; i++)
                {
                    a[i] = a[i] * Math.Cos(angle) + b[i] * Math.Sin(angle);
                }
            }
            else if (words.Length != 1)
            {
                throw new FormatException("Not a direction: " + text);
            }
            return new Direction(a[0], a[1], a[2]);
        }

        public Direction Opposite()
        {
            return new Direction(-East, -North, -Up);
        }

        private static double[] Axis(string word)
        {
            double sign = word.StartsWith("-") ? -1.0 : 1.0;
            switch (word.TrimStart('-').ToUpperInvariant())
            {
                case "X": case "E": return new double[] { sign, 0, 0 };
                case "Y": case "N": return new double[] { 0, sign, 0 };
                case "Z": case "U": return new double[] { 0, 0, sign };
                case "W": return new double[] { -sign, 0, 0 };
                case "S": return new double[] { 0, -sign, 0 };
                case "D": return new double[] { 0, 0, -sign };
                default: throw new FormatException("Not an axis: " + word);
            }
        }
    }
}
