// Stand-in for Sirenix Odin Inspector: the namespace that Command.cs imports (it uses none of its attributes), plain.
using System;

namespace Sirenix.OdinInspector
{
    public class LabelTextAttribute : Attribute { }
}
