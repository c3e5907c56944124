using System;

// The scale at which a label of the last given length fits its bounds, which hold one character at full scale.
public static class NumberTextBounds
{
    public static float scale = 1.0f;

    public static void UpdateScale(int length)
    {
        scale = 1.0f / Math.Max(1, length);
    }
}
