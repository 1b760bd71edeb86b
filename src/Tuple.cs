/*
 * Immutable pair used as a grid coordinate and as a hash key, with value equality. GetHashCode
 * combines both items' hashes, with null counting as 0. The object Equals, == and != all reach the
 * typed Equals, so pairs with equal items match in sets and dictionaries.
 */
using System;
using System.Collections.Generic;

public sealed class Tuple<T1, T2>
{
    public Tuple(T1 item1, T2 item2)
    {
        this.item1 = item1;
        this.item2 = item2;
    }

    private readonly T1 item1;
    public T1 Item1 { get { return item1; } }

    private readonly T2 item2;
    public T2 Item2 { get { return item2; } }

    public override string ToString()
    {
        return string.Format("Tuple({0}, {1})", Item1, Item2);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 17;
            hash = hash * 23 + (item1 == null ? 0 : item1.GetHashCode());
            hash = hash * 23 + (item2 == null ? 0 : item2.GetHashCode());
            return hash;
        }
    }

    public override bool Equals(object o)
    {
        if (!(o is Tuple<T1, T2>))
            return false;

        var other = (Tuple<T1, T2>)o;

        return this == other;
    }

    public bool Equals(Tuple<T1, T2> other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }

        if (item1 == null && other.item1 != null)
        {
            return false;
        }

        if (item2 == null && other.item2 != null)
        {
            return false;
        }

        // EqualityComparer.Default uses each item's own equality and treats two nulls as equal, so
        // (2, 3) equals a separately built (2, 3).
        return EqualityComparer<T1>.Default.Equals(item1, other.item1) && EqualityComparer<T2>.Default.Equals(item2, other.item2);
    }

    public void Unpack(Action<T1, T2> unpackerDelegate)
    {
        unpackerDelegate(Item1, Item2);
    }

    // === 등식 연산자 / 부등식 연산자
    public static bool operator ==(Tuple<T1, T2> a, Tuple<T1, T2> b)
    {
        // A null left side equals only null. Otherwise the typed Equals returns false for a null
        // right side.
        if (ReferenceEquals(a, null))
            return ReferenceEquals(b, null);

        return a.Equals(b);
    }

    public static bool operator !=(Tuple<T1, T2> a, Tuple<T1, T2> b)
    {
        return !(a == b);
    }
}
