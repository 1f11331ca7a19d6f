/// <summary>
/// Values drawn from one hash of the given ints, so the same ints always give the same values.
/// </summary>
public abstract class HashFunction
{
    public abstract uint GetHash(params int[] data);

    /// <summary>From 0 to 1.</summary>
    public float Value(params int[] data)
    {
        return GetHash(data) / (float)uint.MaxValue;
    }

    /// <summary>From min to max.</summary>
    public float Range(float min, float max, params int[] data)
    {
        return min + Value(data) * (max - min);
    }

    /// <summary>From min to max - 1.</summary>
    public int Range(int min, int max, params int[] data)
    {
        return min + (int)((GetHash(data) * (long)(max - min)) >> 32);
    }
}
