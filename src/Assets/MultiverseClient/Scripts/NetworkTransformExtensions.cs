using System.Reflection;
using Unity.Netcode.Components;

public static class NetworkTransformExtensions
{
    /// <summary>
    /// Remove all states from the interpolation buffer so nothing contradicts the new incoming one immediately. To take effect on non-auth clients.
    /// </summary>
    public static void ClearInternalBuffer(this NetworkTransform networkTransform)
    {
        // BufferField is null when NetworkTransform has no private instance field of that name;
        // fail loudly rather than leave stale states in the buffer.
        if (BufferField == null)
        {
            throw new System.Exception();
        }

        var buffer = BufferField.GetValue(networkTransform);

        if (buffer != null)
        {
            // There is no specific Buffer type as it is a class defined within a method in NetworkTransform
            var clearMethod = buffer.GetType().GetMethod("Clear", BindingFlags.Public | BindingFlags.Instance);
            // Clear is looked up on the runtime type; if it has none, nothing is cleared.
            clearMethod?.Invoke(buffer, null);
        }
    }

    // It's not very likely they would change the field name but better be safe than sorry.
    static readonly FieldInfo BufferField = typeof(NetworkTransform).GetField("m_InboundInterpolationBuffer", BindingFlags.Instance | BindingFlags.NonPublic);
}
