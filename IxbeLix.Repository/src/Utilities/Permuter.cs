/*
 * Builds every combination that takes one item from each inner list of the input, returning one
 * list per combination in a fixed order. InternalPermute recurses one inner list per level,
 * writing the chosen indices into a single shared int array. A checklist of index arrays already
 * seen stops the same combination from being emitted twice, since unchanged deeper indices make
 * earlier arrays recur. The caller picks between a linear-scan list and a hashed checklist.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Collections.Generic;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Utilities
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class Permuter
    {
        #region Internal classes to save time.
        internal interface IPermutationChecklist
        {
            bool    Add(int[] permutation);
        }

        private sealed class PermutationList: IPermutationChecklist
        {
            private readonly List<int[]>   _list;

            public PermutationList()
            {
                _list = new List<int[]>();
            }

            /// <summary>
            /// Scans every stored array, so each call costs time in proportion to the number of
            /// combinations found so far.
            /// </summary>
            public bool Add(int[] permutation)
            {
                // Look up the permutation in the list.
                bool  found = false;

                foreach (int[] otherPermutation in _list)
                    if (AreEqual(permutation, otherPermutation))
                    {
                        found = true;
                        break;
                    }

                // If we didn't find it, we've added it.
                if (!found)
                {
                    // Stores a copy because the caller keeps mutating the same index array;
                    // storing it directly would make every entry change with it.
                    _list.Add(Utility.CloneArray(permutation));
                    return true;
                }

                // We found the permutation in the list.
                return false;
            }

            private static bool AreEqual(int[] lhs, int[] rhs)
            {
                if (lhs == null && rhs == null)
                    return false;

                if (lhs == null || rhs == null)
                    return false;

                if (lhs.Length != rhs.Length)
                    return false;

                for (int index = 0; index < lhs.Length; index++)
                    if (lhs[index] != rhs[index])
                        return false;

                return true;
            }
        }

        private sealed class PermutationHash: IPermutationChecklist, IEqualityComparer<int[]>
        {
            private readonly Dictionary<int[], Object> _hash;
            private          Object                    _ignored;
            /// <summary>
            /// Only the presence of a key matters, so every entry shares this value, and _ignored
            /// just receives TryGetValue's output.
            /// </summary>
            private static readonly Object             PlaceholderObject = new Object();

            public PermutationHash()
            {
                // The dictionary uses this instance as its comparer, so keys are matched by array
                // contents rather than by reference.
                _hash = new Dictionary<int[], Object>(this);
            }

            public bool Add(int[] permutation)
            {
                if (!_hash.TryGetValue(permutation, out _ignored))
                {
                    _hash.Add(Utility.CloneArray(permutation), PlaceholderObject);
                    return true;
                }

                return false;
            }

            public bool Equals(int[] lhs, int[] rhs)
            {
                if (lhs == null && rhs == null)
                    return false;

                if (lhs == null || rhs == null)
                    return false;

                if (lhs.Length != rhs.Length)
                    return false;

                for (int index = 0; index < lhs.Length; index++)
                    if (lhs[index] != rhs[index])
                        return false;

                return true;
            }

            public int GetHashCode(int[] obj)
            {
                return HashCodeUtility.GetCompositeHashCode<Int32>(obj);
            }
        }
        #endregion

        public static List<List<T>>    Permute<T>(List<List<T>> input, bool hashedDupeRemoval)
        {
            List<List<T>>         permutations = new List<List<T>>();
            IPermutationChecklist permutationCheckList;

            if (!hashedDupeRemoval)
                permutationCheckList = new PermutationList();
            else
                permutationCheckList = new PermutationHash();

            // The fresh array starts at all zeros, and its length fixes how many levels the
            // recursion descends.
            InternalPermute(input, 0, new int[input.Count], permutations, permutationCheckList);

            return permutations;
        }

        /// <summary>
        /// For two inner lists of two items each, the index arrays emitted are [0,0], [0,1], [1,1]
        /// and [1,0]; [0,0] and [1,1] recur at level one and are rejected by the checklist.
        /// </summary>
        private static void InternalPermute<T>(List<List<T>> input, int inputIndex, int[] permutationIndices, List<List<T>> permutations, IPermutationChecklist processedPermutations)
        {
            // We're done if we've selected an item from all the elements.
            if (inputIndex >= permutationIndices.Length)
                return;

            // For each item on the current level input
            for (int itemIndex = 0; itemIndex < input[inputIndex].Count; itemIndex++)
            {
                // Make itemIndex the lastly selected item in the permutation.
                permutationIndices[inputIndex] = itemIndex;

                // If we haven't seen this permutation, add it to the list.
                if (processedPermutations.Add(permutationIndices))
                {
                    List<T>   permutation = new List<T>();

                    // Stops at the first index that is out of range for its list, which happens
                    // when that list is empty, since unset positions stay 0.
                    for (int permutationIndex = 0; permutationIndex < permutationIndices.Length && permutationIndices[permutationIndex] < input[permutationIndex].Count; permutationIndex++)
                        permutation.Add(input[permutationIndex][permutationIndices[permutationIndex]]);

                    // A combination is kept only when every list supplied an item, so any empty
                    // inner list gives no results; an empty input returns at once with no results.
                    if (permutation.Count == permutationIndices.Length)
                        permutations.Add(permutation);
                }

                // Recurse into the next input
                InternalPermute(input, inputIndex + 1, permutationIndices, permutations, processedPermutations);
            }
        }
    }
}
