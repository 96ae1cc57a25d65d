using System;

namespace MyFamily.Shared
{
    /// <summary>
    /// The id of a fact. Made from a number, or from text holding one; other text gives an invalid
    /// id, as does default(FactID).
    /// </summary>
    public struct FactID : IEquatable<FactID>
    {
        private readonly bool _isValid;

        public FactID(int value)
        {
            Value = value;
            _isValid = true;
        }

        public int Value { get; }

        public static implicit operator FactID(int value) => new FactID(value);

        public static implicit operator FactID(string value) => int.TryParse(value, out int number) ? new FactID(number) : default(FactID);

        public static bool operator ==(FactID left, FactID right) => left.Equals(right);

        public static bool operator !=(FactID left, FactID right) => !left.Equals(right);

        public bool Equals(FactID other) => _isValid == other._isValid && Value == other.Value;

        public override bool Equals(object obj) => obj is FactID other && Equals(other);

        public override int GetHashCode() => _isValid ? Value : int.MinValue;

        /// <summary>
        /// The number; empty for an invalid id.
        /// </summary>
        public override string ToString() => _isValid ? Value.ToString() : "";
    }

    /// <summary>
    /// The id of a person.
    /// </summary>
    public struct PersonID : IEquatable<PersonID>
    {
        private readonly string _value;

        public PersonID(string value)
        {
            _value = value ?? "";
        }

        public static implicit operator PersonID(string value) => new PersonID(value);

        public static bool operator ==(PersonID left, PersonID right) => left.Equals(right);

        public static bool operator !=(PersonID left, PersonID right) => !left.Equals(right);

        public bool Equals(PersonID other) => string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is PersonID other && Equals(other);

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString() => _value ?? "";
    }
}
