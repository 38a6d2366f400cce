// Stand-in for the host application's expression evaluation: numbers, PARAM n (or PARAMn),
// + - * /, parentheses, unary minus and TAN(x) in degrees, in millimetres.
using System;
using System.Globalization;

namespace Aveva.Pdms.Database
{
    internal class Evaluator
    {
        private readonly string mText;
        private readonly DbElement mElement;
        private int mAt;

        public Evaluator(string text, DbElement element)
        {
            mText = text;
            mElement = element;
        }

        public double Evaluate()
        {
            double value = Sum();
            if (Peek() != '\0')
            {
                throw Error();
            }
            return value;
        }

        private double Sum()
        {
            double value = Product();
            for (char op = Peek(); op == '+' || op == '-'; op = Peek())
            {
                mAt++;
                value = op == '+' ? value + Product() : value - Product();
            }
            return value;
        }

        private double Product()
        {
            double value = Factor();
            for (char op = Peek(); op == '*' || op == '/'; op = Peek())
            {
                mAt++;
                value = op == '*' ? value * Factor() : value / Factor();
            }
            return value;
        }

        private double Factor()
        {
            char c = Peek();
            if (c == '-')
            {
                mAt++;
                return -Factor();
            }
            if (c == '(')
            {
                mAt++;
                double value = Sum();
                Expect(')');
                return value;
            }
            if (char.IsDigit(c) || c == '.')
            {
                return double.Parse(Read(ch => char.IsDigit(ch) || ch == '.'), CultureInfo.InvariantCulture);
            }
            string word = Read(char.IsLetter);
            if (word == "PARAM")
            {
                Peek();
                return mElement.Param(int.Parse(Read(char.IsDigit), CultureInfo.InvariantCulture));
            }
            if (word == "TAN")
            {
                Expect('(');
                double angle = Sum();
                Expect(')');
                return Math.Tan(angle * Math.PI / 180.0);
            }
            // Any word other than PARAM or TAN throws here, whereas the host's own evaluator also
            // accepts further functions, such as SIN, COS and SQRT.
            throw Error();
        }

        /// <summary>
        /// The next character after any spaces, or '\0' at the end.
        /// </summary>
        private char Peek()
        {
            while (mAt < mText.Length && char.IsWhiteSpace(mText[mAt]))
            {
                mAt++;
            }
            return mAt < mText.Length ? mText[mAt] : '\0';
        }

        private string Read(Func<char, bool> part)
        {
            int start = mAt;
            while (mAt < mText.Length && part(mText[mAt]))
            {
                mAt++;
            }
            if (mAt == start)
            {
                throw Error();
            }
            return mText.Substring(start, mAt - start);
        }

        private void Expect(char c)
        {
            if (Peek() != c)
            {
                throw Error();
            }
            mAt++;
        }

        private FormatException Error()
        {
            return new FormatException("Cannot evaluate \"" + mText + "\" at " + mAt);
        }
    }
}
