using System;

namespace Timely.Calculator.Attributes
{
    /// <summary>
    /// This attribute will not be removed by the Linker during publish process.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class LinkerSafeAttribute : Attribute
    {
    }
}
