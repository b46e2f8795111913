using System;
using System.Collections.Generic;

public sealed class TreeNode
{
    public Object Tag;
    public String? text { get; set; }
    public String? Title { get; set; }
    public Object? Value { get; set; }
    public Object? Key { get; set; }
    public Object? Attribute { get; set; }
    public byte[]? Data { get; set; }

    /// <summary>
    /// -1 is the initial value, set before any position is assigned; it stays -1 until code writes
    /// a real offset.
    /// </summary>
    public long Position = -1;

    /// <summary>
    /// Always starts non-null, so the getter never returns null.
    /// </summary>
    private List<TreeNode> _children = new List<TreeNode>();

    // Assigning a list appends its non-null items to the existing children.
    public List<TreeNode> Children
    {
        get { return _children; }
        set
        {
            // Assigning null leaves the existing children untouched rather than clearing them.
            if (value != null)
            {
                foreach (var item in value) if (item != null) _children.Add(item);
            }
        }
    }

    // Assigning a node appends it to the children.
    public TreeNode Child { set { if (value != null) _children.Add(value); } }
}
