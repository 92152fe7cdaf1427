/*
 * Models wheel content as a tree of nodes whose Enabled flag cascades downward: setting it on a
 * node sets every child, which in turn sets its own children. WheelContent keeps the root node.
 * Its XML constructor looks for a WheelContext element and returns early when that element is
 * absent or has no child nodes.
 */
using System.Xml;

namespace AlbeDor.Engine3D.VCL.Wheel;

public class WheelNode
{
    private WheelNode _parent;
    private List<WheelNode> _children;
    
    private bool _enabled;

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            SetEnabled(_enabled);
        }
    }

    public WheelNode(WheelNode parent)
    {
        // The child list is created first, because setting Enabled walks it.
        _children = new();
        Enabled = true;
        
        _parent = parent;
    }

    /// <summary>
    /// Goes through each child's Enabled setter, so every descendant receives the value, not only
    /// direct children.
    /// </summary>
    private void SetEnabled(bool value)
    {
        foreach (var child in _children)
            child.Enabled = value;
    }
}

public class WheelPanel : WheelNode
{
    public WheelPanel(WheelNode parent)
        : base(parent)
    {
    }
}

public class WheelButton : WheelNode
{
    public WheelButton(WheelNode parent)
        : base(parent)
    {
    }
}

public class ImageCollection
{
    public ImageCollection()
    {
    }
}

public class WheelContent
{
    private WheelNode _root;

    public WheelContent()
    {
        _root = new WheelNode(null);

        Test();
    }

    public WheelContent(XmlDocument doc, ImageCollection images)
    {
        // On a document, this relative path matches only a top-level element of that name.
        XmlNode bandNode = doc.SelectSingleNode("WheelContext");
        if (bandNode == null || !bandNode.HasChildNodes) return;

        foreach (XmlElement buttonNode in bandNode.ChildNodes)
        {
        }
    }

    public void ReadAttributes(XmlAttributeCollection attributes)
    {
        foreach (XmlAttribute attribute in attributes)
        {
            if (attribute.Name == "Value")
            {
            }
        }
    }

    private void Test()
    {
    }

    public void Add(WheelPanel parent, WheelNode node)
    {
    }

    public void Add(WheelNode parent, WheelNode node)
    {
    }
}
