using System;

namespace FTM.Shared.Services
{
    /// <summary>
    /// The number of hints a provider has for a person. Two counts are equal when their values are.
    /// </summary>
    public sealed class HintCount : IEquatable<HintCount>
    {
        public static readonly HintCount Default = new HintCount(0);

        public HintCount(int count)
        {
            Count = count;
        }

        public int Count { get; }

        public bool Equals(HintCount other)
        {
            return other != null && Count == other.Count;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HintCount);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
