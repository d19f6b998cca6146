/*
 * Serializable world record holding only a levelUpperBound value.
 */
using System;

namespace SpillzServerObjects
{
    [Serializable]
    public class SpillzWorld
    {
        public int levelUpperBound;
    }
}
