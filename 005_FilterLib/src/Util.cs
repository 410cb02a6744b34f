/*
 * Shared helpers for the checkers. CompareVer orders two version strings, and DependencyMetAll
 * turns the sign of any comparison into a met or unmet result for a given operator.
 */
using System;
using System.Diagnostics;
using PluginLib;
using DependsOp = QuataTec.MachDepends.DependsOp;

namespace FilterLib
{
    internal static class Util
    {
        private static TraceSource tsTracer = new TraceSource("FilterLib.Util");

        /// <summary>
        /// Uses System.Version, which needs two to four numeric parts and throws otherwise. Parts
        /// that are left out count as lower than zero, so "1.2" compares less than "1.2.0".
        /// </summary>
        public static int CompareVer(string sVer1, string sVer2)
        {
            Version ver1 = new Version(sVer1);
            Version ver2 = new Version(sVer2);
            return ver1.CompareTo(ver2);
        }

        /// <summary>
        /// Only the sign of nRelation matters; for example, a relation of -3 meets LessThan,
        /// LessThanOrEqual and NotEqual.
        /// </summary>
        public static bool DependencyMetAll(int nRelation, DependsOp op)
        {
            bool bDependencyMet = true;
            switch (op)
            {
                case DependsOp.Equal:
                    bDependencyMet = nRelation == 0;
                    break;
                case DependsOp.GreaterThan:
                    bDependencyMet = nRelation > 0;
                    break;
                case DependsOp.GreaterThanOrEqual:
                    bDependencyMet = nRelation >= 0;
                    break;
                case DependsOp.LessThan:
                    bDependencyMet = nRelation < 0;
                    break;
                case DependsOp.LessThanOrEqual:
                    bDependencyMet = nRelation <= 0;
                    break;
                case DependsOp.NotEqual:
                    bDependencyMet = nRelation != 0;
                    break;
                default:
                    throw new PluginException(ReturnCode.XmlStructureError,
                        "Unrecognized dependency operator!");
            }

            return bDependencyMet;
        }
    }
}
