using LanneRia.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace LanneRia
{
    /// <summary>
    /// Класс, представляющий элемент, имеющий вес. Элементы, которые имеют больший вес, чаще возвращается из методов.
    /// </summary>
    public class WeightedItem<T>
    {
        public T Item { get; private set; }
        public float Weight = 0;

        public WeightedItem(T item, float weight)
        {
            Item = item;
            Weight = weight;
        }

        /// <summary>
        /// Выбирает элемент из списка взвешанных элементов, основанных на их весах.
        /// </summary>
        public static WeightedItem<T> LoopWeightedItem(List<WeightedItem<T>> listOfItems)
        {
            float totalWeight = 0;
            foreach (WeightedItem<T> weightedItem in listOfItems)
            {
                totalWeight += weightedItem.Weight;
            }
            // The roll falls in 0 to total weight; each item claims a slice equal to its weight,
            // in list order. For example, with weights 1 and 3, a roll of 2.5 subtracts 1 to leave
            // 1.5 and picks the second item.
            float weightSum = RNG.GetF(0, totalWeight);
            foreach (WeightedItem<T> weightedItem in listOfItems)
            {
                if (weightSum <= weightedItem.Weight)
                {
                    return weightedItem;
                }
                weightSum -= weightedItem.Weight;
            }
            // Reached only if the roll exceeds every slice, for example through float rounding or
            // negative weights; it then falls back to a uniform pick.
            return RNG.SelectRandom(listOfItems);
        }
    }
}
