// Stand-in for Unity.Collections' fixed-size strings: a value holding its text, equal by value.
namespace Unity.Collections
{
    public struct FixedString64Bytes : System.IEquatable<FixedString64Bytes>
    {
        private readonly string value;

        /// <summary>
        /// This stub holds text of any length, whereas Unity's fixed strings can hold only as many
        /// bytes as their fixed size leaves room for.
        /// </summary>
        public FixedString64Bytes(string value)
        {
            this.value = value ?? "";
        }

        public bool IsEmpty => string.IsNullOrEmpty(value);

        public static implicit operator FixedString64Bytes(string value) => new FixedString64Bytes(value);

        public bool Equals(FixedString64Bytes other) => ToString() == other.ToString();

        public override string ToString() => value ?? "";
    }

    public struct FixedString512Bytes : System.IEquatable<FixedString512Bytes>
    {
        private readonly string value;

        public FixedString512Bytes(string value)
        {
            this.value = value ?? "";
        }

        public bool IsEmpty => string.IsNullOrEmpty(value);

        public static implicit operator FixedString512Bytes(string value) => new FixedString512Bytes(value);

        public bool Equals(FixedString512Bytes other) => ToString() == other.ToString();

        public override string ToString() => value ?? "";
    }

    public struct FixedString4096Bytes : System.IEquatable<FixedString4096Bytes>
    {
        private readonly string value;

        public FixedString4096Bytes(string value)
        {
            this.value = value ?? "";
        }

        public bool IsEmpty => string.IsNullOrEmpty(value);

        public static implicit operator FixedString4096Bytes(string value) => new FixedString4096Bytes(value);

        public bool Equals(FixedString4096Bytes other) => ToString() == other.ToString();

        public override string ToString() => value ?? "";
    }
}
