/*
 * Gives the design surface two services: a toolbox that keeps ToolboxItems in a ListBox and a
 * namer for new components. The toolbox ignores categories, designer hosts and creator callbacks,
 * so every overload falls through to the one plain list, and an item serializes as itself. The
 * namer makes names that look like identifiers and checks them with the same character rules.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;

/// <summary>
/// The designer's toolbox: a list of ToolboxItems. The item selected here is the one the design
/// surface creates on its next click; it is cleared once used.
/// </summary>
public sealed class ToolboxList : ListBox, IToolboxService
{
    /// <summary>
    /// Only stored and returned; no overload uses it to filter items.
    /// </summary>
    private string selectedCategory;

    public CategoryNameCollection CategoryNames
    {
        // No categories are reported; a new empty array is built on each read.
        get { return new CategoryNameCollection(new string[0]); }
    }

    public string SelectedCategory
    {
        get { return selectedCategory; }
        set { selectedCategory = value; }
    }

    /// <summary>
    /// Creator callbacks are not kept, so custom data formats never become toolbox items.
    /// </summary>
    public void AddCreator(ToolboxItemCreatorCallback creator, string format) { }
    public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { }
    public void RemoveCreator(string format) { }
    public void RemoveCreator(string format, IDesignerHost host) { }

    /// <summary>
    /// The host and any category are ignored, so linked items join the same single list.
    /// </summary>
    public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
    {
        AddToolboxItem(toolboxItem);
    }

    public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
    {
        AddToolboxItem(toolboxItem);
    }

    public void AddToolboxItem(ToolboxItem toolboxItem)
    {
        Items.Add(toolboxItem);
    }

    public void AddToolboxItem(ToolboxItem toolboxItem, string category)
    {
        AddToolboxItem(toolboxItem);
    }

    public void RemoveToolboxItem(ToolboxItem toolboxItem)
    {
        Items.Remove(toolboxItem);
    }

    public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
    {
        RemoveToolboxItem(toolboxItem);
    }

    /// <summary>
    /// SerializeToolboxItem returns the item itself, so this is only a cast, and anything that is
    /// not a ToolboxItem gives null.
    /// </summary>
    public ToolboxItem DeserializeToolboxItem(object serializedObject)
    {
        return serializedObject as ToolboxItem;
    }

    public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
    {
        return serializedObject as ToolboxItem;
    }

    public object SerializeToolboxItem(ToolboxItem toolboxItem)
    {
        return toolboxItem;
    }

    public bool IsSupported(object serializedObject, IDesignerHost host)
    {
        return serializedObject is ToolboxItem;
    }

    public bool IsSupported(object serializedObject, ICollection filterAttributes)
    {
        return serializedObject is ToolboxItem;
    }

    public bool IsToolboxItem(object serializedObject)
    {
        return serializedObject is ToolboxItem;
    }

    public bool IsToolboxItem(object serializedObject, IDesignerHost host)
    {
        return serializedObject is ToolboxItem;
    }

    public ToolboxItemCollection GetToolboxItems()
    {
        // The items are copied into a new array, so later adds or removes on the list do not
        // change the returned collection.
        ToolboxItem[] items = new ToolboxItem[Items.Count];
        Items.CopyTo(items, 0);
        return new ToolboxItemCollection(items);
    }

    public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
    {
        return GetToolboxItems();
    }

    /// <summary>
    /// The category is not used as a filter; every item is returned.
    /// </summary>
    public ToolboxItemCollection GetToolboxItems(string category)
    {
        return GetToolboxItems();
    }

    public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
    {
        return GetToolboxItems();
    }

    public ToolboxItem GetSelectedToolboxItem()
    {
        // Null when nothing is selected.
        return SelectedItem as ToolboxItem;
    }

    public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
    {
        return GetSelectedToolboxItem();
    }

    public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
    {
        SelectedItem = toolboxItem;
    }

    public void SelectedToolboxItemUsed()
    {
        // Drops the ListBox selection, so GetSelectedToolboxItem returns null until the user picks
        // an item again.
        ClearSelected();
    }

    public bool SetCursor()
    {
        // With no item selected, the cursor is left as it is and false reports that none was set;
        // otherwise the cross cursor is shown.
        if (GetSelectedToolboxItem() == null)
            return false;
        Cursor.Current = Cursors.Cross;
        return true;
    }
}

/// <summary>
/// Names new components after their type with the lowest free number, e.g. button1.
/// </summary>
public sealed class NameCreationService : INameCreationService
{
    public string CreateName(IContainer container, Type dataType)
    {
        // For type TextBox the base is textBox; only the first letter is lowered.
        string baseName = Char.ToLower(dataType.Name[0]) + dataType.Name.Substring(1);
        int i = 1;
        // Counts up from 1 until the container has no component of that name. With button1 and
        // button2 taken, a Button gets button3; with only button2 taken, the gap is reused and it
        // gets button1; a null container always gives 1.
        while (container != null && container.Components[baseName + i] != null)
            i++;
        return baseName + i;
    }

    public bool IsValidName(string name)
    {
        // Null and empty fail here, as does a first character that is neither a letter nor an
        // underscore; && binds tighter than ||.
        if (string.IsNullOrEmpty(name) || !Char.IsLetter(name[0]) && name[0] != '_')
            return false;
        // Every character, the first again, must be a letter, digit or underscore, so my_label2
        // passes and my-label fails.
        foreach (char c in name)
            if (!Char.IsLetterOrDigit(c) && c != '_')
                return false;
        return true;
    }

    public void ValidateName(string name)
    {
        // The exception's message is only the rejected name.
        if (!IsValidName(name))
            throw new ArgumentException(name);
    }
}
