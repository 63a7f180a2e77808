// Stand-in for the Odin Inspector attributes and dropdown lists (Sirenix.OdinInspector): they only
// shape the editor's inspector, so at run time they do nothing.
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
        public TableColumnWidthAttribute(int width, bool resizable = true) { }
    }

    /// <summary>Picks a field's value from the items that the named member gives.</summary>
    public class ValueDropdownAttribute : Attribute
    {
        public bool ExpandAllMenuItems;

        public ValueDropdownAttribute(string memberName) { }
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
        public ShowIfAttribute(string memberName) { }
    }

    /// <summary>One entry of a value dropdown: the shown text and the value it stands for.</summary>
    public struct ValueDropdownItem<T>
    {
        public ValueDropdownItem(string text, T value) { }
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
