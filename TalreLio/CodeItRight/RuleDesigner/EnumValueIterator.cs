using System;
using System.Collections;
using System.Collections.Generic;

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    /// The iterator ProfilesEditorForm.GetFlags returns: the defined values of <typeparamref name="TEnum"/> whose bits are all
    /// set in InputValue, each value once (aliases share it); single bits when IsComplete, combined values when IsReady, and
    /// the zero value, when the input is zero, only when HasValue.
    /// </summary>
    internal sealed class EnumValueIterator<TEnum> : IEnumerable<TEnum>
    {
        /// <param name="state">The iterator state it starts in (-2: not yet enumerated); every enumeration starts afresh.</param>
        public EnumValueIterator(int state)
        {
        }

        public TEnum InputValue { get; set; }

        public bool HasValue { get; set; }

        public bool IsComplete { get; set; }

        public bool IsReady { get; set; }

        public IEnumerator<TEnum> GetEnumerator()
        {
            long bits = Convert.ToInt64(this.InputValue);
            HashSet<long> seen = new HashSet<long>();
            foreach (TEnum value in Enum.GetValues(typeof(TEnum)))
            {
                long flag = Convert.ToInt64(value);
                if (!seen.Add(flag) || (bits & flag) != flag)
                {
                    continue;
                }

                bool single = flag != 0 && (flag & (flag - 1)) == 0;
                if (flag == 0 ? this.HasValue && bits == 0 : single ? this.IsComplete : this.IsReady)
                {
                    yield return value;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
