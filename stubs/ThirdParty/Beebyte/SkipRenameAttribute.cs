// Stands in for Beebyte Obfuscator's attribute that keeps a member's name through obfuscation.
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All)]
    public class SkipRenameAttribute : Attribute
    {
    }
}
