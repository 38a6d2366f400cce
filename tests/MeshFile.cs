using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ModelDataExchange.Tests
{
    /// <summary>
    /// Reads back the triangles of exported files, and measures them.
    /// </summary>
    static class MeshFile
    {
        /// <summary>
        /// The triangles of an ASCII STL file.
        /// </summary>
        public static List<double[][]> Stl(string path)
        {
            // A null separator splits on any whitespace; only four-word vertex lines are kept and
            // each run of three points forms a triangle, with any one or two left over dropped.
            double[][] points = File.ReadLines(path).Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length == 4 && words[0] == "vertex")
                .Select(words => words.Skip(1).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray())
                .ToArray();
            return Enumerable.Range(0, points.Length / 3).Select(i => points.Skip(3 * i).Take(3).ToArray()).ToList();
        }

        /// <summary>
        /// The meshes of a 3DS file, each as its triangles.
        /// </summary>
        public static List<List<double[][]>> ThreeDs(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            List<List<double[][]>> meshes = new List<List<double[][]>>();
            ReadChunks(data, 0, data.Length, meshes, new List<double[]>());
            return meshes;
        }

        /// <summary>
        /// A chunk is a 2-byte id and a 4-byte length that counts its own 6-byte header, so at +
        /// length is the next chunk; ids 4D4D, 3D3D and 4100 are walked into within their bounds
        /// and unknown ids are skipped.
        /// </summary>
        private static void ReadChunks(byte[] data, int at, int end, List<List<double[][]>> meshes, List<double[]> points)
        {
            while (at + 6 <= end)
            {
                int id = BitConverter.ToUInt16(data, at);
                int length = BitConverter.ToInt32(data, at + 2);
                int body = at + 6;
                if (id == 0x4D4D || id == 0x3D3D || id == 0x4100)
                {
                    ReadChunks(data, body, at + length, meshes, points);
                }
                else if (id == 0x4000)
                {
                    // Its body starts with a zero-terminated name, so its chunks begin after the
                    // first zero byte.
                    ReadChunks(data, Array.IndexOf(data, (byte)0, body) + 1, at + length, meshes, points);
                }
                else if (id == 0x4110)
                {
                    // One point list serves the whole walk and is refilled here: a count, then
                    // three 4-byte floats per point.
                    points.Clear();
                    for (int i = 0, count = BitConverter.ToUInt16(data, body); i < count; i++)
                    {
                        points.Add(Enumerable.Range(0, 3).Select(k => (double)BitConverter.ToSingle(data, body + 2 + 12 * i + 4 * k)).ToArray());
                    }
                }
                else if (id == 0x4120)
                {
                    // Faces take 8 bytes, three 2-byte indices and a skipped fourth value; they
                    // index the latest point list, and ToList copies the points out before that
                    // list is refilled.
                    int count = BitConverter.ToUInt16(data, body);
                    meshes.Add(Enumerable.Range(0, count).Select(i => Enumerable.Range(0, 3)
                        .Select(k => points[BitConverter.ToUInt16(data, body + 2 + 8 * i + 2 * k)]).ToArray()).ToList());
                }
                at += length;
            }
        }

        /// <summary>
        /// Lowest x, y, z, then highest x, y, z.
        /// </summary>
        public static double[] Bounds(IEnumerable<double[][]> triangles)
        {
            double[][] points = triangles.SelectMany(t => t).ToArray();
            return Enumerable.Range(0, 3).Select(k => points.Min(p => p[k]))
                .Concat(Enumerable.Range(0, 3).Select(k => points.Max(p => p[k]))).ToArray();
        }

        /// <summary>
        /// The volume that closed, outward-facing triangles enclose.
        /// </summary>
        public static double Volume(IEnumerable<double[][]> triangles)
        {
            // Adds the signed volumes of tetrahedra from the origin to each triangle, a triple
            // product over 6: faces counter-clockwise seen from outside count positive and the
            // origin's share cancels on a closed surface.
            return triangles.Sum(t => t[0][0] * (t[1][1] * t[2][2] - t[1][2] * t[2][1])
                - t[0][1] * (t[1][0] * t[2][2] - t[1][2] * t[2][0])
                + t[0][2] * (t[1][0] * t[2][1] - t[1][1] * t[2][0])) / 6.0;
        }

        public static bool Near(double[] actual, double[] expected, double tolerance)
        {
            return actual.Zip(expected, (a, e) => Math.Abs(a - e) <= tolerance).All(ok => ok);
        }

        /// <summary>
        /// How many times the text holds the word.
        /// </summary>
        public static int Count(string path, string word)
        {
            string text = File.ReadAllText(path, Encoding.ASCII);
            // Each removed copy shortens the text by the word's length: two copies of the
            // 20-character MANIFOLD_SOLID_BREP( remove 40 characters, giving 2.
            return (text.Length - text.Replace(word, "").Length) / word.Length;
        }

        /// <summary>
        /// A model file with the given XML, loaded into the host stand-in's database.
        /// </summary>
        public static void LoadModel(string xml)
        {
            // Load takes a path, so the XML goes through a temporary file deleted as soon as Load
            // returns.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            Aveva.Pdms.Database.DbElement.Load(path);
            File.Delete(path);
        }
    }
}
