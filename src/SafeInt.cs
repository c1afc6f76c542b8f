using System;

/// <summary>
/// An int kept masked with a random key of its own, so the plain amount never sits in memory as is.
/// </summary>
public struct SafeInt
{
    private readonly int _key;
    private readonly int _masked;

    private SafeInt(int value)
    {
        _key = Guid.NewGuid().GetHashCode();
        _masked = value ^ _key;
    }

    public static explicit operator SafeInt(int value)
    {
        return new SafeInt(value);
    }

    public static explicit operator int(SafeInt safeInt)
    {
        return safeInt._masked ^ safeInt._key;
    }

    public static SafeInt operator +(SafeInt left, SafeInt right)
    {
        return new SafeInt((int)left + (int)right);
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }
}
