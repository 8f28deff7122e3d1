/// <summary>
/// Identifies a box-art request by product index and product type.
/// </summary>
public sealed class BoxArt
{
    public BoxArt( int idx, E_ProductType tp )
    {
        index = idx;
        type = tp;
    }
    
    public int index { get; private set; }
    public E_ProductType type { get; private set; }
}
