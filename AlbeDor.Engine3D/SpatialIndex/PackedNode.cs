/*
 * Packs one octree node into two 32-bit words. The top two bits of the first word pick one of four
 * layouts, and the low 30 bits hold an item id or an offset into a shared item array. The second
 * word holds either the packed children pointer or a second item id. The constructor picks the
 * layout from the node's children and item count and reports through packedItems how many items it
 * stored inline, so the caller stores the rest at itemsPtr; Unpack reads the layout back.
 */
namespace AlbeDor.Engine3D.SpatialIndex;

public struct PackedNode
{
    public PackedNode(NodeInfo nodeInfo, uint itemsPtr, out int packedItems)
    {
        _field1 = 0;
        _field2 = 0;//все элементы узла
        packedItems = 0;

        //узел содержит дочерние октанты
        if (nodeInfo.ChildrenOctants.Count > 0)
        {
            var childrenPtr = new ChildrenPtr(nodeInfo.ChildrenOctants, (uint)nodeInfo.ChildrenIndex);

            //у узла есть элементы
            if (nodeInfo.Items.Count > 0)
            {
                //у узла - единственный элемент
                if (nodeInfo.Items.Count == 1)
                {
                    // The children pointer takes the second word, so only one item fits inline, in
                    // the first word.
                    SetItemAndChildren((uint)nodeInfo.Items[0], childrenPtr);
                    packedItems = 1;
                    return;
                }

                //у узла несколько элементов  
                SetPtrAndChildren(itemsPtr, childrenPtr);
                return;
            }

            //у узла нет элементов
            SetPtrAndChildren(EmptyItemPtr, childrenPtr);
            return;
        }

        //листовой узел всегда содержит элементы, так как не было разделения
        if (nodeInfo.Items.Count == 0)
        {
            throw new Exception("Empty leaf");
        }

        //у листового узла единственный элемент
        if (nodeInfo.Items.Count == 1)
        {
            SetPtrAndItem(EmptyItemPtr, (uint)nodeInfo.Items[0]);
            packedItems = 1;
            return;
        }

        //у листового узла два элемента
        if (nodeInfo.Items.Count == 2)
        {
            SetItem1AndItem2((uint)nodeInfo.Items[0], (uint)nodeInfo.Items[1]);
            packedItems = 2;
            return;
        }

        //листовой узел с несколькими элементами
        SetPtrAndItem(itemsPtr, (uint)nodeInfo.Items[0]);
        packedItems = 1;
    }


    private void SetPtrAndChildren(uint itemsPtr, ChildrenPtr childrenPtr)
    {
        // Only the low 30 bits of a pointer or item id survive DataMask, and the tag is ORed into
        // the top two bits.
        _field1 = (itemsPtr & DataMask) | PtrAndChildren;
        _field2 = childrenPtr.GetPackedData();
    }

    private void SetItemAndChildren(uint item, ChildrenPtr childrenPtr)
    {
        _field1 = (item & DataMask) | ItemAndChildren;
        _field2 = childrenPtr.GetPackedData();
    }

    private void SetPtrAndItem(uint itemsPtr, uint item)
    {
        _field1 = (itemsPtr & DataMask) | PtrAndItem;
        _field2 = item & DataMask;
    }

    private void SetItem1AndItem2(uint item1, uint item2)
    {
        _field1 = (item1 & DataMask) | Item1AndItem2;
        _field2 = item2 & DataMask;
    }


    public void Unpack(out UnpackedNode uNode)
    {
        // Item1AndItem2 has both top bits set, so masking with it isolates the two tag bits.
        uNode.Kind = _field1 & Item1AndItem2;
        uNode.ChildrenPtr = new ChildrenPtr(_field2);
        uNode.Item1 = 0;
        uNode.Item2 = 0;
        uNode.ItemsPptr = 0;

        switch (uNode.Kind)
        {
            case PtrAndChildren:
                uNode.ItemsPptr = _field1 & DataMask;
                return;
            case ItemAndChildren:
                uNode.Item1 = (int)(_field1 & DataMask);
                return;
            case PtrAndItem:
                uNode.ItemsPptr = _field1 & DataMask;
                uNode.Item1 = (int)(_field2 & DataMask);
                return;
            case Item1AndItem2:
                uNode.Item1 = (int)(_field1 & DataMask);
                uNode.Item2 = (int)(_field2 & DataMask);
                return;
        }
    }


    public const uint PtrAndChildren = 0b00;
    public const uint ItemAndChildren = 0b0100_0000_0000_0000_0000_0000_0000_0000;
    public const uint PtrAndItem = 0b1000_0000_0000_0000_0000_0000_0000_0000;
    public const uint Item1AndItem2 = 0b1100_0000_0000_0000_0000_0000_0000_0000;
    /// <summary>
    /// EmptyItemPtr equals DataMask, the largest 30-bit value, and marks a node with no run in the
    /// side array.
    /// </summary>
    public const uint EmptyItemPtr = 0b0011_1111_1111_1111_1111_1111_1111_1111;

    private const uint DataMask = 0b0011_1111_1111_1111_1111_1111_1111_1111;
    private const uint ChildrenFlagMask = 0b1000_0000_0000_0000_0000_0000_0000_0000;

    private uint _field1;
    private uint _field2;
}
