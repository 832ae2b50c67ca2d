/*
 * Visits every index tuple of an array of any rank, calling the action with the array and the
 * current position. ArrayTraverse counts through positions like an odometer, with dimension 0
 * changing fastest. The same Position array is passed on every call and changed in place, so an
 * action that keeps it must copy it.
 */
using System;

namespace System.ArrayExtensions
{
    public static class ArrayExtensions
    {
        public static void ForEach(this Array array, Action<Array, int[]> action)
        {
            // An empty array has no valid first position, so the action is never called.
            if (array.LongLength == 0)
                return;
            ArrayTraverse walker = new ArrayTraverse(array);
            do action(array, walker.Position);
            while (walker.Step());
        }
    }
    
    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;
        
        public ArrayTraverse(Array array)
        {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }
        
        public bool Step()
        {
            // Finds the lowest dimension not yet at its end, advances it and resets all lower
            // ones. In a 2x3 array, [1,0] steps to [0,1]. Returns false once every dimension is at
            // its maximum.
            for (int i = 0; i < Position.Length; ++i)
            {
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
            }
        }
    }
