/*
 * Wraps a value with a flag that tells whether it was set. default(Optional<T>) has no value,
 * while construction, assignment to Value or explicit conversion marks it set, even with
 * default(T). Reset clears the flag.
 */
using System;

[Serializable]
public struct Optional<T>
{
    private bool m_HasValue;

    public bool HasValue
    {
        get
        {
            return this.m_HasValue;
        }
    }

    private T m_Value;

    public T Value
    {
        get
        {
            return m_Value;
        }
        set
        {
            this.m_HasValue = true;
            this.m_Value = value;
        }
    }

    public Optional(T value = default(T))
    {
        m_HasValue = true;
        m_Value = value;
    }

    /// <summary>
    /// Returns the stored value whether or not one is set; after Reset, or for a default instance,
    /// that is default(T).
    /// </summary>
    public T GetValueOrDefault()
    {
        return this.m_Value;
    }

    public T GetValueOrDefault(T defaultValue)
    {
        return !this.m_HasValue ? defaultValue : this.m_Value;
    }

    public void Reset()
    {
        this.m_HasValue = false;
        this.m_Value = default(T);
    }

    public static explicit operator Optional<T>(T value)
    {
        return new Optional<T>(value);
    }

    public static implicit operator bool(Optional<T> optional)
    {
        return optional.m_HasValue;
    }
}
