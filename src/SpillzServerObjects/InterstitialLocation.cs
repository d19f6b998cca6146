/*
 * Serializable record of a location name and a canShow flag.
 */
using System;

namespace SpillzServerObjects
{
    [Serializable]
    public class InterstitialLocation
    {
        public string location;
        public bool canShow;
    }
}
