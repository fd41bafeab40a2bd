/*
 * Random selection and in-place shuffling for lists and sequences, using UnityEngine.Random.
 */
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace RopeSwinger.Utils
{
    public static class ListExtension
    {
        public static T GetRandom<T>(this IList<T> list)
        {
            // The integer Random.Range excludes its maximum, so the index falls between 0 and
            // Count-1; an empty list gets index 0, and indexing it throws.
            return list[Random.Range(0, list.Count)];
        }

        public static T GetRandom<T>(this IEnumerable<T> list)
        {
            // The sequence is enumerated twice, once to count it and once to reach the chosen
            // element.
            int count = list.Count();
            return list.ElementAt(Random.Range(0, count));
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            int count = list.Count;
            while (count > 1)
            {
                count--;
                // The count+1 bound lets the element stay in place; a 3-item list swaps slot 2
                // with a random index in 0–2, then slot 1 with one in 0–1.
                var randomIndex = Random.Range(0, count + 1);
                T tmp = list[randomIndex];
                list[randomIndex] = list[count];
                list[count] = tmp;
            }
        }
    }
}
