// Stand-in for Wintellect.PowerCollections (not served by any package registry): only the members
// that the parts call, written from their callers.
using System;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>Two values kept together; equal when both values are equal, so it can key a dictionary.</summary>
    [Serializable]
    public struct Pair<TFirst, TSecond>
    {
        public TFirst First;
        public TSecond Second;

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Pair<TFirst, TSecond>))
                return false;
            var other = (Pair<TFirst, TSecond>)obj;
            return EqualityComparer<TFirst>.Default.Equals(First, other.First) &&
                   EqualityComparer<TSecond>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            int first = First == null ? 0 : First.GetHashCode();
            int second = Second == null ? 0 : Second.GetHashCode();
            return first * 397 ^ second;
        }

        public static explicit operator KeyValuePair<TFirst, TSecond>(Pair<TFirst, TSecond> pair)
        {
            return new KeyValuePair<TFirst, TSecond>(pair.First, pair.Second);
        }
    }

    /// <summary>Three values kept together.</summary>
    [Serializable]
    public struct Triple<TFirst, TSecond, TThird>
    {
        public TFirst First;
        public TSecond Second;
        public TThird Third;

        public Triple(TFirst first, TSecond second, TThird third)
        {
            First = first;
            Second = second;
            Third = third;
        }
    }
}
