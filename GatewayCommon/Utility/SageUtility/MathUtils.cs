/*
 * Tests whether doubles are equal within a tolerance, using a strict less-than. The zero check
 * defaults to 0.01, so 0.009 counts as zero but 0.01 does not.
 */
using System;

namespace GatewayCommon.Utility.SageUtility
{
    public class MathUtils
    {
        public static bool IsFloatingValuesEqualZero(double pV1)
        {
            return IsFloatingValuesEqualZero(pV1, 0.01);
        }

        public static bool IsFloatingValuesEqualZero(double pV1, double pDelta)
        {
            return IsFloatingValuesEqual(pV1, 0, pDelta);
        }

        public static bool IsFloatingValuesEqual(double pV1, double pV2, double pDelta)
        {
            // If the delta is 0 or less, the result is always false, even for identical values.
            return (Math.Abs(pV1 - pV2) < pDelta);
        }
    }
}
