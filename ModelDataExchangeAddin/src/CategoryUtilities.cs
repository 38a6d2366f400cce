/*
 * Turns catalogue parameter text into numbers and axis directions for one component placed by one
 * model element, so callers must set both elements first. EvalDouble replaces placeholders with
 * the model element's attribute text and evaluates the result against the component.
 * EvalAxisDirection either parses plain direction text or treats text such as "-P3" as a point
 * reference. For a point reference, MakeDirection finds that numbered point in the component's
 * PTRE set and fills the AxisDirection according to the point's type. The point builders pass
 * their distance and coordinate attributes back through EvalDouble, so they all rely on the same
 * two stored elements.
 */
using System;
using System.Linq;
using Aveva.Pdms.Database;
using Aveva.Pdms.Geometry;
using DataExchangeFacade;

namespace Aveva.Addin.ModelDataExchangeAddin
{
    class CategoryUtilities
    {
        /// <summary>
        /// Catalogue element whose PTRE point set is searched and in whose context every expression
        /// is evaluated; it must be set before EvalDouble or MakeDirection is called.
        /// </summary>
        private DbElement mComponent;
        /// <summary>
        /// Model element whose HEIG, ANGL, RADI and IPAR attribute text replaces placeholders in
        /// expressions.
        /// </summary>
        private DbElement mModelElement;
        
        public void setModelElement(DbElement elem)
        {
            mModelElement = elem;
        }

        public void setComponent(DbElement elem)
        {
            mComponent = elem;
        }

        /// <summary>
        /// Each placeholder is swapped for the attribute's text as GetAsString returns it, so
        /// DDHEIGHT becomes the HEIG text; the whole string is then passed through
        /// CommonTool.buildExpression, parsed, and evaluated for the component in internal units.
        /// </summary>
        public double EvalDouble(string strExpr)
        {
            if(strExpr.Contains("DDHEIGHT"))
            {
                strExpr = strExpr.Replace("DDHEIGHT", mModelElement.GetAsString(DbAttributeInstance.HEIG));
            }

            if(strExpr.Contains("DDANGLE"))
            {
                strExpr = strExpr.Replace("DDANGLE", mModelElement.GetAsString(DbAttributeInstance.ANGL));
            }

            if (strExpr.Contains("DDRADIUS"))
            {
                strExpr = strExpr.Replace("DDRADIUS", mModelElement.GetAsString(DbAttributeInstance.RADI));
            }

            // Only the literal "IPARAM 1" is matched, so other parameter indices pass through
            // unchanged.
            if (strExpr.Contains("IPARAM 1"))
            {
                string strValue = mModelElement.GetAsString(DbAttributeInstance.IPAR);
                // An unset IPAR would leave non-numeric text in the expression, so the whole value
                // becomes 0.
                if (strValue.Contains("unset"))
                {
                    strValue = "0";
                }

                strExpr = strExpr.Replace("IPARAM 1", strValue);
            }

            DbExpression myExp = DbExpression.Parse(CommonTool.buildExpression(strExpr));
            return mComponent.EvaluateDouble(myExp, DbAttributeUnit.INTERNAL);
        }
        /// <summary>
        /// Text containing P is a point reference: "-P3" sets isOpposite, is reduced to "3" and
        /// asks MakeDirection for point 3. Any other text is parsed by Direction.Create and located
        /// at the origin.
        /// </summary>
        public AxisDirection EvalAxisDirection(string strExpr)
        {
            AxisDirection ad = new AxisDirection();
            double[] pntLocation = new double[3] {0.0,0.0,0.0};
            double[] pntDirection = new double[3] {0.0,0.0,1.0};
            bool isOpposite = false;
  
            Direction dir;

            if(strExpr.Contains('P'))
            {
                if (strExpr.Contains('-'))
                {
                    strExpr = strExpr.Replace('-', ' ');
                    isOpposite = true;
                }

                strExpr = strExpr.Replace('P', ' ');
                // Int32.Parse throws if anything but the number and spaces remains after '-' and
                // 'P' are removed.
                int nPntNum = Int32.Parse(strExpr.Trim());

                MakeDirection(nPntNum, isOpposite, ad);
            }
            else
            {
                dir = Direction.Create(strExpr);
                pntDirection[0] = dir.East;
                pntDirection[1] = dir.North;
                pntDirection[2] = dir.Up;

                ad.setLocation(pntLocation);
                ad.setDirection(pntDirection);
            }

            return ad;
        }

        /// <summary>
        /// Stops at the first PTRE member whose NUMB equals nPntNum and dispatches on its TYPE. If
        /// nothing matches, or the type is not one of the four handled, ad is left as the caller
        /// passed it.
        /// </summary>
        public void MakeDirection(int nPntNum, bool isOpposite, AxisDirection ad)
        {
            int nNumb = 0;

            DbElement pntSegment = mComponent.GetElement(DbAttributeInstance.PTRE);
            foreach(DbElement pnt in pntSegment.Members())
            {
                nNumb = pnt.GetInteger(DbAttributeInstance.NUMB);
                if(nPntNum == nNumb)
                {
                    string strType = pnt.GetString(DbAttributeInstance.TYPE);
                    if("PTAX" == strType)
                    {
                        MakeAxialPoint(pnt, isOpposite, ad);
                        break;
                    }
                    else if("PTCA" == strType)
                    {
                        MakeCartesianPoint(pnt, isOpposite, ad);
                        break;
                    }
                    else if("PTMI" == strType)
                    {
                        MakeMixedTypePoint(pnt, isOpposite, ad);
                        break;
                    }
                    else if ("PTPOS" == strType)
                    {
                        MakePositionTypePoint(pnt, isOpposite, ad);
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// PDIS goes through EvalDouble, so it may use the same placeholders as any other
        /// expression. The direction is set before the offset is applied.
        /// </summary>
        public void MakeAxialPoint(DbElement pnt, bool isOpposite, AxisDirection ad)
        {
            double dDistance = EvalDouble(pnt.GetAsString(DbAttributeInstance.PDIS));
            Direction dirRet = AxisOf(pnt, isOpposite);

            double[] Dir = new double[3]{dirRet.East, dirRet.North, dirRet.Up};
            ad.setDirection(Dir);
            // Reversing flips only the direction: the point stays dDistance along the unreversed one.
            ad.offset(isOpposite ? -dDistance : dDistance);
        }

        /// <summary>
        /// The point's PAXI direction, reversed where isOpposite is set.
        /// </summary>
        private Direction AxisOf(DbElement pnt, bool isOpposite)
        {
            string strDirection = pnt.GetAsString(DbAttributeInstance.PAXI);
            // Only DDANGLE is substituted here because this text goes to Direction.Create and not
            // to EvalDouble, so any other placeholder reaches Direction.Create unchanged.
            if (strDirection.Contains("DDANGLE"))
            {
                strDirection = strDirection.Replace("DDANGLE", mModelElement.GetAsString(DbAttributeInstance.ANGL));
            }
            Direction dirRet = Direction.Create(strDirection);
            if(isOpposite)
            {
                dirRet = dirRet.Opposite();
            }
            return dirRet;
        }

        /// <summary>
        /// The location is taken from the evaluated PX, PY and PZ without change, and reversing
        /// flips only the PTCD direction.
        /// </summary>
        public void MakeCartesianPoint(DbElement pnt, bool isOpposite, AxisDirection ad)
        {
            // PTCD is parsed as raw text, with no placeholder substitution.
            string strDirection = pnt.GetAsString(DbAttributeInstance.PTCD);
            double dx = EvalDouble(pnt.GetAsString(DbAttributeInstance.PX));
            double dy = EvalDouble(pnt.GetAsString(DbAttributeInstance.PY));
            double dz = EvalDouble(pnt.GetAsString(DbAttributeInstance.PZ));
            Direction dirRet = Direction.Create(strDirection);
            if(isOpposite)
            {
                dirRet = dirRet.Opposite();
            }

            double [] Dir = new double[3]{dirRet.East, dirRet.North, dirRet.Up};
            double [] Loc = new double[3]{dx, dy, dz};
            ad.setDirection(Dir);
            ad.setLocation(Loc);

        }

        /// <summary>
        /// The direction comes from PAXI, as for an axial point, and the location from PX, PY and
        /// PZ, as for a Cartesian point. Reversing flips only the direction.
        /// </summary>
        public void MakeMixedTypePoint(DbElement pnt, bool isOpposite, AxisDirection ad)
        {
            double dx = EvalDouble(pnt.GetAsString(DbAttributeInstance.PX));
            double dy = EvalDouble(pnt.GetAsString(DbAttributeInstance.PY));
            double dz = EvalDouble(pnt.GetAsString(DbAttributeInstance.PZ));
            Direction dirRet = AxisOf(pnt, isOpposite);

            ad.setDirection(new double[3]{dirRet.East, dirRet.North, dirRet.Up});
            ad.setLocation(new double[3]{dx, dy, dz});
        }

        /// <summary>
        /// The location comes from PX, PY and PZ and the direction from PTCD, as for a Cartesian
        /// point.
        /// </summary>
        public void MakePositionTypePoint(DbElement pnt, bool isOpposite, AxisDirection ad)
        {
            MakeCartesianPoint(pnt, isOpposite, ad);
        }
    }
}
