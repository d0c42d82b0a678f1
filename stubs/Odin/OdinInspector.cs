// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes the game uses; they only mark fields.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class EnumToggleButtonsAttribute : Attribute
    {
    }
}
