/*
 * Builds random strings from four fixed character pools: upper case, lower case, digits and
 * punctuation. Each pool has an integer weight that counts as zero while the pool is switched off.
 * _CheckWeights caches the four weights and their sum, and every setter that changes a pool flag
 * or weight clears that cache, so the next CreateString rebuilds it. CreateString picks a length
 * from the bounds, then for each position draws a pool in proportion to its weight and a char from
 * that pool. All draws go through _NextRandom, which reads RandomNumberGenerator bytes and redraws
 * any out-of-range value.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Text.Helper
{
    /// <summary>
    /// Just a simple random Text generator.
    /// </summary>
    public class RandomTextGenerator
    {
        #region Const
        /// <summary>
        /// The four pools, which CreateString selects by index: 0 upper, 1 lower, 2 numeric and 3
        /// special. The letter pools do not hold every letter, so the missing letters never appear
        /// in the output.
        /// </summary>
        private const string PASSWORD_CHARS_LCASE = "abcdefgijkmnopqrstwxyz";
        private const string PASSWORD_CHARS_UCASE = "ABCDEFGHJKLMNPQRSTWXYZ";
        private const string PASSWORD_CHARS_NUMERIC = "0123456789";
        private const string PASSWORD_CHARS_SPECIAL = "*$-+?_&=!%{}/";
        #endregion

        #region Members
        /// <summary>
        /// Length bounds; the setters keep them within 1..100, with the minimum never above the
        /// maximum.
        /// </summary>
        private int _intMinLength = 10;
        private int _intMaxLength = 20;

        private bool _bCharsIncludeUpper = true;
        /// <summary>
        /// Weights are relative, not percentages: the defaults 100, 100, 40 and 20 sum to 260, so
        /// an upper-case char is drawn with a chance of 100/260.
        /// </summary>
        private int _decCharsWeightUpper = 100;

        private bool _bCharsIncludeLower = true;
        private int _decCharsWeightLower = 100;

        private bool _bNumbersInclude = true;
        private int _decNumbersWeight = 40;

        private bool _bPunctuationInclude = true;
        private int _decPunctuationWeight = 20;

        /// <summary>
        /// Cached effective weights in pool order, plus their sum. Null marks the cache as stale,
        /// and _CheckWeights rebuilds both on the next CreateString.
        /// </summary>
        private int[] _aintWeights;
        private int _intTotalWeight;

        /// <summary>
        /// Cryptographic source for every draw, created once per instance.
        /// </summary>
        private readonly RandomNumberGenerator _randGen = RandomNumberGenerator.Create();
        /// <summary>
        /// Reused for every call; CreateString empties it before returning.
        /// </summary>
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        #endregion

        #region Constructor
        #endregion

        #region Properties
        /// <summary>
        /// Minimal generation text length
        /// </summary>
        public int MinLength
        {
            get
            {
                return _intMinLength;
            }
            set
            {
                // Clamps to 1..MaxLength, so setting 30 while MaxLength is 20 stores 20; raise
                // MaxLength first when moving both bounds up.
                value = Math.Max(1, value);
                value = Math.Min(_intMaxLength, value);
                if (!value.Equals(_intMinLength))
                {
                    _intMinLength = value;
                }
            }
        }
        /// <summary>
        /// Maximum generation text length
        /// </summary>
        public int MaxLength
        {
            get
            {
                return _intMaxLength;
            }
            set
            {
                // Clamps to MinLength..100, so setting 5 while MinLength is 10 stores 10; lower
                // MinLength first when moving both bounds down.
                value = Math.Min(100, value);
                value = Math.Max(_intMinLength, value);
                if (!value.Equals(_intMaxLength))
                {
                    _intMaxLength = value;
                }
            }
        }

        /// <summary>
        /// Upper Case is Included to the character generation mix
        /// </summary>
        public bool IncludeCharactersUpper
        {
            get
            {
                return _bCharsIncludeUpper;
            }
            set
            {
                if (!value.Equals(_bCharsIncludeUpper))
                {
                    _bCharsIncludeUpper = value;
                    // Clearing the cache makes the next CreateString recompute the weights with
                    // the new flag.
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// The Upper Case Characters weight
        /// </summary>
        public int CharactersWeightUpper
        {
            get
            {
                return _decCharsWeightUpper;
            }
            set
            {
                if (!value.Equals(_decCharsWeightUpper))
                {
                    _decCharsWeightUpper = value;
                    // Same cache reset as the flags, so a changed weight takes effect on the next
                    // call.
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// Lower Case is Included to the character generation mix
        /// </summary>
        public bool IncludeCharactersLower
        {
            get
            {
                return _bCharsIncludeLower;
            }
            set
            {
                if (!value.Equals(_bCharsIncludeLower))
                {
                    _bCharsIncludeLower = value;
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// The Lower Case Characters weight
        /// </summary>
        public int CharactersWeightLower
        {
            get
            {
                return _decCharsWeightLower;
            }
            set
            {
                if (!value.Equals(_decCharsWeightLower))
                {
                    _decCharsWeightLower = value;
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// Numbers are Included to the character generation mix
        /// </summary>
        public bool IncludeNumbers
        {
            get
            {
                return _bNumbersInclude;
            }
            set
            {
                if (!value.Equals(_bNumbersInclude))
                {
                    _bNumbersInclude = value;
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// The Number weight
        /// </summary>
        public int NumbersWeight
        {
            get
            {
                return _decNumbersWeight;
            }
            set
            {
                if (!value.Equals(_decNumbersWeight))
                {
                    _decNumbersWeight = value;
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// Special Punctuation Characters are Included to the character generation mix
        /// </summary>
        public bool IncludePunctuation
        {
            get
            {
                return _bPunctuationInclude;
            }
            set
            {
                if (!value.Equals(_bPunctuationInclude))
                {
                    _bPunctuationInclude = value;
                    _aintWeights = null;
                }
            }
        }
        /// <summary>
        /// The Special Punctuation Characters weight
        /// </summary>
        public int PunctuationWeight
        {
            get
            {
                return _decPunctuationWeight;
            }
            set
            {
                if (!value.Equals(_decPunctuationWeight))
                {
                    _decPunctuationWeight = value;
                    _aintWeights = null;
                }
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// Creates a random new string
        /// </summary>
        /// <returns>A new random string</returns>
        public string CreateString()
        {
            string strResult = string.Empty;
            _CheckWeights();

            // Length is MinLength plus a value in 0..MaxLength-MinLength-1. The defaults 10 and 20
            // give 10 to 19 chars, and equal bounds give exactly MinLength, because _NextRandom
            // returns 0 for a range of 1 or less.
            int intTotalLength = _intMinLength + _NextRandom(_intMaxLength - _intMinLength);
            while (_sbBuffer.Length < intTotalLength)
            {
                // Draws a point in 0.._intTotalWeight-1 and walks the weights, subtracting each
                // one until the point falls inside a weight. With the defaults, 150 passes upper
                // (150 ≥ 100, leaving 50) and lands in lower (50 < 100).
                int intValue = _NextRandom(_intTotalWeight);

                int intClc;
                for (intClc = 0; intClc < _aintWeights.Length; intClc++)
                {
                    if (intValue < _aintWeights[intClc])
                    {
                        break;
                    }
                    intValue -= _aintWeights[intClc];
                }

                string strPasswordCharacters;
                switch (intClc)
                {
                    case 0:
                        strPasswordCharacters = PASSWORD_CHARS_UCASE; break;
                    case 1:
                        strPasswordCharacters = PASSWORD_CHARS_LCASE; break;
                    case 2:
                        strPasswordCharacters = PASSWORD_CHARS_NUMERIC; break;
                    case 3:
                        strPasswordCharacters = PASSWORD_CHARS_SPECIAL; break;
                    default:
                        // Reached when the walk passes all four weights, e.g. when every pool is
                        // excluded and the total is 0; upper case is then used.
                        strPasswordCharacters = PASSWORD_CHARS_UCASE; break;

                }

                // The index is picked uniformly from 0 to the pool length minus one.
                _sbBuffer.Append(strPasswordCharacters[_NextRandom(strPasswordCharacters.Length)]);
            }

            strResult = _sbBuffer.ToString();
            // Resetting the shared buffer lets the while loop of the next call start from length
            // zero.
            _sbBuffer.Length = 0;
            return strResult;
        }

        /// <summary>
        /// Internal function. Will just check and create the randomness array if not yet defined
        /// </summary>
        private void _CheckWeights()
        {
            if (null == _aintWeights)
            {
                // An excluded pool gets weight 0, which the walk in CreateString steps over.
                _aintWeights = new int[4];
                _aintWeights[0] = IncludeCharactersUpper ? CharactersWeightUpper : 0;
                _aintWeights[1] = IncludeCharactersLower ? CharactersWeightLower : 0;
                _aintWeights[2] = IncludeNumbers ? NumbersWeight : 0;
                _aintWeights[3] = IncludePunctuation ? PunctuationWeight : 0;
                _intTotalWeight = _aintWeights[0] + _aintWeights[1] + _aintWeights[2] + _aintWeights[3];
            }
        }

        /// <summary>
        /// Internal function. Provides an unbiased random number from 0 up to (excluding) the provided maximum.
        /// Returns 0 if the maximum is 1 or less.
        /// </summary>
        private int _NextRandom(int intMaxValue)
        {
            // A maximum of 1 or less, including zero and negatives, gives 0 without drawing any
            // bytes.
            if (intMaxValue <= 1)
            {
                return 0;
            }

            ulong ulongRange = 0x100000000UL;
            // Largest multiple of intMaxValue not above 2^32; values at or above it are redrawn,
            // so every remainder is equally likely. For 10, the limit is 4294967290, and the six
            // values 4294967290..4294967295 are rejected.
            ulong ulongLimit = ulongRange - (ulongRange % (ulong)intMaxValue);
            byte[] abyteBuffer = new byte[4];
            uint uintValue;
            do
            {
                _randGen.GetBytes(abyteBuffer);
                // Reads the four random bytes as an unsigned 32-bit value in the machine's byte
                // order; either byte order gives an equally random value.
                uintValue = BitConverter.ToUInt32(abyteBuffer, 0);
            }
            while (uintValue >= ulongLimit);

            // Below the limit each remainder occurs equally often, so the modulo adds no skew.
            return (int)(uintValue % (uint)intMaxValue);
        }
        #endregion
    }
}
