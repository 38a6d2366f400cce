// Stand-in for the host application's database API: the elements of one model, loaded from an
// XML file in which each XML element is a database element (its tag the TYPE, its XML attributes
// its attributes by name, its child elements its members in order).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Aveva.Pdms.Geometry;

namespace Aveva.Pdms.Database
{
    public enum DbAttributeUnit
    {
        INTERNAL,
        BORE
    }

    public sealed class DbAttributeInstance
    {
        public static readonly DbAttributeInstance
            NAME = new DbAttributeInstance("NAME"), TYPE = new DbAttributeInstance("TYPE"),
            DESC = new DbAttributeInstance("DESC"), POS = new DbAttributeInstance("POS"),
            ORI = new DbAttributeInstance("ORI"), HDIR = new DbAttributeInstance("HDIR"),
            LDIR = new DbAttributeInstance("LDIR"), CATR = new DbAttributeInstance("CATR"),
            GMRE = new DbAttributeInstance("GMRE"), PTRE = new DbAttributeInstance("PTRE"),
            NUMB = new DbAttributeInstance("NUMB"), LBOR = new DbAttributeInstance("LBOR"),
            ITLE = new DbAttributeInstance("ITLE"), IPAR = new DbAttributeInstance("IPAR"),
            XLEN = new DbAttributeInstance("XLEN"), YLEN = new DbAttributeInstance("YLEN"),
            ZLEN = new DbAttributeInstance("ZLEN"), HEIG = new DbAttributeInstance("HEIG"),
            DIAM = new DbAttributeInstance("DIAM"), RADI = new DbAttributeInstance("RADI"),
            ANGL = new DbAttributeInstance("ANGL"), DTOP = new DbAttributeInstance("DTOP"),
            DBOT = new DbAttributeInstance("DBOT"), RINS = new DbAttributeInstance("RINS"),
            ROUT = new DbAttributeInstance("ROUT"), XTOP = new DbAttributeInstance("XTOP"),
            YTOP = new DbAttributeInstance("YTOP"), XBOT = new DbAttributeInstance("XBOT"),
            YBOT = new DbAttributeInstance("YBOT"), XOFF = new DbAttributeInstance("XOFF"),
            YOFF = new DbAttributeInstance("YOFF"), FRAD = new DbAttributeInstance("FRAD"),
            PX = new DbAttributeInstance("PX"), PY = new DbAttributeInstance("PY"),
            PZ = new DbAttributeInstance("PZ"), DX = new DbAttributeInstance("DX"),
            DY = new DbAttributeInstance("DY"), PRAD = new DbAttributeInstance("PRAD"),
            DRAD = new DbAttributeInstance("DRAD"), PXLE = new DbAttributeInstance("PXLE"),
            PYLE = new DbAttributeInstance("PYLE"), PZLE = new DbAttributeInstance("PZLE"),
            PHEI = new DbAttributeInstance("PHEI"), PDIS = new DbAttributeInstance("PDIS"),
            PDIA = new DbAttributeInstance("PDIA"), PAXI = new DbAttributeInstance("PAXI"),
            PAAX = new DbAttributeInstance("PAAX"), PBAX = new DbAttributeInstance("PBAX"),
            PBDI = new DbAttributeInstance("PBDI"), PTDI = new DbAttributeInstance("PTDI"),
            PBDM = new DbAttributeInstance("PBDM"), PTDM = new DbAttributeInstance("PTDM"),
            POFF = new DbAttributeInstance("POFF"), PTCD = new DbAttributeInstance("PTCD");

        private DbAttributeInstance(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Positions read with a qualifier are relative to its wrtQualifier.
    /// </summary>
    public class DbQualifier
    {
        public DbElement wrtQualifier;
    }

    public class DbExpression
    {
        private DbExpression(string text)
        {
            Text = text;
        }

        internal string Text { get; }

        public static DbExpression Parse(string text)
        {
            return new DbExpression(text);
        }
    }

    /// <summary>
    /// An element of the loaded model, or a not-valid one where nothing was found. An attribute
    /// that the file leaves out reads as 0, "" from GetString, "unset" from GetAsString, the origin
    /// for a position, up for a direction and a not-valid element for a reference.
    /// </summary>
    public class DbElement
    {
        private const string Ileave = "ileave tube of ";
        private static XElement sModel;
        private static DbElement sCurrent = new DbElement(null);
        private readonly XElement mElement;

        private DbElement(XElement element)
        {
            mElement = element;
        }

        public bool IsValid
        {
            get { return mElement != null; }
        }

        public static void Load(string fileName)
        {
            sModel = XDocument.Load(fileName).Root;
            sCurrent = new DbElement(null);
        }

        public static void SetCurrentElement(DbElement element)
        {
            sCurrent = element;
        }

        /// <summary>
        /// "CE" is the current element, "/NAME" the element of that NAME, "ileave tube of /NAME"
        /// the TUBI that follows that element among its owner's members (for a BRAN, its first
        /// member where that is a TUBI).
        /// </summary>
        public static DbElement GetElement(string name)
        {
            if (name == "CE")
            {
                return sCurrent;
            }
            if (!name.StartsWith(Ileave))
            {
                return new DbElement(Find(name));
            }
            XElement element = Find(name.Substring(Ileave.Length));
            XElement tube = element == null ? null
                : element.Name == "BRAN" ? element.Elements().FirstOrDefault() : element.ElementsAfterSelf().FirstOrDefault();
            return new DbElement(tube != null && tube.Name == "TUBI" ? tube : null);
        }

        /// <summary>
        /// The element that the reference attribute names.
        /// </summary>
        public DbElement GetElement(DbAttributeInstance attribute)
        {
            string name = Get(attribute);
            return new DbElement(name == null ? null : Find(name));
        }

        public DbElement[] Members()
        {
            return mElement == null ? new DbElement[0] : mElement.Elements().Select(e => new DbElement(e)).ToArray();
        }

        public string GetString(DbAttributeInstance attribute)
        {
            return Get(attribute) ?? "";
        }

        public string GetAsString(DbAttributeInstance attribute)
        {
            return Get(attribute) ?? "unset";
        }

        public double GetDouble(DbAttributeInstance attribute)
        {
            string value = Get(attribute);
            return value == null ? 0.0 : double.Parse(value, CultureInfo.InvariantCulture);
        }

        public int GetInteger(DbAttributeInstance attribute)
        {
            string value = Get(attribute);
            return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// POS is the sum of the POS of this element and its owners below the qualifier's
        /// wrtQualifier; any other attribute is a direction (east, north, up).
        /// </summary>
        public double[] GetDoubleArray(DbAttributeInstance attribute, DbQualifier qualifier)
        {
            if (attribute != DbAttributeInstance.POS)
            {
                Direction direction = Direction.Create(Get(attribute) ?? "U");
                return new double[] { direction.East, direction.North, direction.Up };
            }
            double[] pos = new double[3];
            XElement wrt = qualifier.wrtQualifier == null ? null : qualifier.wrtQualifier.mElement;
            for (XElement e = mElement; e != null && e != wrt; e = e.Parent)
            {
                string[] values = ((string)e.Attribute("POS") ?? "0 0 0").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < 3; i++)
                {
                    pos[i] += double.Parse(values[i], CultureInfo.InvariantCulture);
                }
            }
            return pos;
        }

        /// <summary>
        /// Evaluates numbers, PARAM n, + - * /, parentheses, unary minus and TAN (degrees). Both
        /// units give millimetres.
        /// </summary>
        public double EvaluateDouble(DbExpression expression, DbAttributeUnit unit)
        {
            return new Evaluator(expression.Text, this).Evaluate();
        }

        public override string ToString()
        {
            return GetString(DbAttributeInstance.NAME);
        }

        /// <summary>
        /// The n-th value (from 1) of this element's PARA, or, where it has none, of the PARA of
        /// the element that its CATR refers to; 0 past the end.
        /// </summary>
        internal double Param(int n)
        {
            string para = Get("PARA") ?? GetElement(DbAttributeInstance.CATR).Get("PARA") ?? "";
            string[] values = para.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return n >= 1 && n <= values.Length ? double.Parse(values[n - 1], CultureInfo.InvariantCulture) : 0.0;
        }

        private string Get(DbAttributeInstance attribute)
        {
            return Get(attribute.Name);
        }

        private string Get(string name)
        {
            if (mElement == null)
            {
                return null;
            }
            return name == "TYPE" ? mElement.Name.LocalName : (string)mElement.Attribute(name);
        }

        private static XElement Find(string name)
        {
            return sModel == null ? null : sModel.DescendantsAndSelf().FirstOrDefault(e => (string)e.Attribute("NAME") == name);
        }
    }
}
