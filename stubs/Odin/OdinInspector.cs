// Stand-in for the Odin Inspector attributes and dropdown lists (Sirenix.OdinInspector): they only
// shape the editor's inspector, so at run time they carry their settings and do nothing.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    /// <summary>Draws a list as a table.</summary>
    public class TableListAttribute : Attribute
    {
    }

    /// <summary>Width of a field's column in a table.</summary>
    public class TableColumnWidthAttribute : Attribute
    {
        public int Width;
        public bool Resizable;

        public TableColumnWidthAttribute(int width, bool resizable = true)
        {
            Width = width;
            Resizable = resizable;
        }
    }

    /// <summary>Picks a field's value from the items that the named member gives.</summary>
    public class ValueDropdownAttribute : Attribute
    {
        public string MemberName;
        public bool ExpandAllMenuItems;

        public ValueDropdownAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }

    /// <summary>Shows a member that is not serialized.</summary>
    public class ShowInInspectorAttribute : Attribute
    {
    }

    /// <summary>Shows a member without letting it be edited.</summary>
    public class ReadOnlyAttribute : Attribute
    {
    }

    /// <summary>Shows a member only while the named condition holds.</summary>
    public class ShowIfAttribute : Attribute
    {
        public string MemberName;

        public ShowIfAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }

    /// <summary>One entry of a value dropdown: the shown text and the value it stands for.</summary>
    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }
    }

    /// <summary>The entries of a value dropdown.</summary>
    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value)
        {
            Add(new ValueDropdownItem<T>(text, value));
        }
    }
}
