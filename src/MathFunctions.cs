/*
 * Supplies an integer maximum whose result never falls below zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    public static class MathFunctions
    {
        public static int Max(params int[] numbers)
        {
            // Starting at 0 means an empty call returns 0, and Max(-3, -1) also returns 0 rather
            // than -1.
            int retVal = 0;
            for (int i2 = 0; i2 < numbers.Length; i2++)
            {
                if (numbers[i2] > retVal) retVal = numbers[i2];
            }
            return retVal;
        }
    }
}
