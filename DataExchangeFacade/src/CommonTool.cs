/*
 * Rewrites a prefix formula whose operators are the words SUM, DIFFERENCE and TIMES, or the TANF
 * form, into a fully parenthesised infix string; input without any of these words comes back
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataExchangeFacade
{
    public class CommonTool
    {
        public static string buildExpression(string expr)
        {
            string rtn = expr;
            string[] eqtn = null;
            bool simplifyFlag = true;

            Stack<string> numStack = new Stack<string>();
            Stack<string> opStack = new Stack<string>();

            // Contains matches the word anywhere in the string, and Replace changes every
            // occurrence, not just a leading token.
            if (rtn.Contains("SUM"))
            {
                rtn = rtn.Replace("SUM", "+");
                simplifyFlag = false;
            }
            if (rtn.Contains("DIFFERENCE"))
            {
                rtn = rtn.Replace("DIFFERENCE", "-");
                simplifyFlag = false;
            }
            if (rtn.Contains("TIMES"))
            {
                rtn = rtn.Replace("TIMES", "*");
                simplifyFlag = false;
            }
            if (rtn.Contains("TANF"))
            {
                simplifyFlag = false;
            }

            if (simplifyFlag)
            {
                return expr;
            }
            else
            {
                // Turn PARAM 150 into PARAM150
                rtn = rtn.Replace("PARAM ", "PARAM");
                eqtn = rtn.Split(' ');

                // TANF A B becomes the tokens *, A, TAN(B * 0.5); fewer than three tokens here
                // throws IndexOutOfRangeException.
                if (eqtn[0].Contains("TANF"))
                {
                    eqtn[0] = "*";
                    eqtn[2] = "TAN(" + eqtn[2] + " * 0.5)";
                }

                for (int i = 0; i < eqtn.Length; ++i)
                {
                    // Single-character tokens other than +, - or * fall through and are treated as
                    // operands.
                    if (eqtn[i].Length == 1)
                    {
                        // is an operator
                        if (eqtn[i].Contains("+") || eqtn[i].Contains("-") || eqtn[i].Contains("*"))
                        {
                            opStack.Push(eqtn[i]);
                            continue;
                        }
                    }

                    // is a number
                    numStack.Push(eqtn[i]);
                }

                // Each pass pops the latest operand first, so SUM PARAM1 PARAM2 gives (PARAM2 +
                // PARAM1) and SUM SUM A B C gives ((C + B) + A); more operators than the operands
                // can serve makes Pop throw InvalidOperationException.
                while (opStack.Count != 0)
                {
                    rtn = "(" + numStack.Pop() + " " + opStack.Pop() + " " + numStack.Pop() + ")";
                    numStack.Push(rtn);
                }

                return rtn;
            }
        }
    }
}
