using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ATSGameLibrary
{
    /// <summary>
    /// Small helpers the game uses: list shuffling, wrapping round a linked list, and the
    /// purchase check.
    /// </summary>
    public static class Utility
    {
        static Random random = new Random();

        /// <summary>
        /// Returns a new List holding the items in random order; the given list is unchanged.
        /// </summary>
        public static IList<T> ShuffleList<T>(IList<T> list)
        {
            List<T> shuffled = new List<T>(list);
            for (int i = shuffled.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T item = shuffled[i];
                shuffled[i] = shuffled[j];
                shuffled[j] = item;
            }
            return shuffled;
        }

        /// <summary>
        /// The next node, or the first one after the last.
        /// </summary>
        public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> node)
        {
            return node.Next ?? node.List.First;
        }

        /// <summary>
        /// The previous node, or the last one before the first.
        /// </summary>
        public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> node)
        {
            return node.Previous ?? node.List.Last;
        }

        /// <summary>
        /// Only a gamer signed in on that controller can buy.
        /// </summary>
        public static bool CanPurchaseContent(this PlayerIndex player)
        {
            return SignedInGamer.SignedInGamers[player] != null;
        }
    }
}
