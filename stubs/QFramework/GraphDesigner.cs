// Stand-in for QFramework's old QF.GraphDesigner inspector attributes (House.cs labels its fields with them), plain.
using System;

namespace QF.GraphDesigner
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text) { }
    }
}
