using System;

namespace GatewayCommon.Utility.SageUtility
{
    //http://msdn.microsoft.com/en-us/library/yy6y35y8.aspx
    //The recommended default value for the epsilon argument is either Single.Epsilon or Double.Epsilon, depending on the type of the method arguments. 
    //However, you should determine your own epsilon value for comparison, based upon your particular application requirements. Values lower than the supplied epsilon are the equivalent to zero.
    public static class FloatAndDoubleExt
    {
        /// <summary>
        /// The 0.001f literal is a float widened to double, so the real tolerance is about
        /// 0.0010000000475. For example, 1.0005 against 1.0 is true.
        /// </summary>
        public static bool IsApproximately(this double self, double other)
        {
            return IsApproximately(self, other, 0.001f);
        }

        public static bool IsApproximately(this float self, float other)
        {
            return IsApproximately(self, other, 0.001f);
        }

        /// <summary>
        /// The bound is inclusive: a difference exactly equal to within counts as equal.
        /// </summary>
        public static bool IsApproximately(this double self, double other, double within)
        {
            return Math.Abs(self - other) <= within;
        }

        public static bool IsApproximately(this float self, float other, float within)
        {
            return Math.Abs(self - other) <= within;
        }
    }
}
