using System;
using System.IO.Hashing;
using System.Runtime.InteropServices;

/// <summary>
/// The seeded xxHash32 of the ints' bytes.
/// </summary>
public class XXHash : HashFunction
{
    private readonly int seed;

    public XXHash(int seed)
    {
        this.seed = seed;
    }

    public override uint GetHash(params int[] data)
    {
        return XxHash32.HashToUInt32(MemoryMarshal.AsBytes(data.AsSpan()), seed);
    }
}
