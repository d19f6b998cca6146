using System;

namespace Core.GDPR
{
    /// <summary>
    /// The consent popup's configuration as set in the scene; the shipped popup needs none of it.
    /// </summary>
    [Serializable]
    public class GDPRData
    {
    }
}
