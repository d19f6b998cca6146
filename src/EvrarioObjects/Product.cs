using System;

namespace EvrarioObjects
{
    /// <summary>
    /// A store product handed to purchase and restore callbacks.
    /// </summary>
    [Serializable]
    public class Product
    {
        public string clientID;
    }
}
