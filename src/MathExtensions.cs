/*
 * Rounds a double up to a whole int: 2.5 gives 3, 2.0 stays 2.
 */
namespace GameFinder
{
    public static class MathExtensions
    {
        public static int RoundUp( double num)
        {
            int result = (int)num;
            if (result < num)
                result++;

            return result;
        }


    }
}
