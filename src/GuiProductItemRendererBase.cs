/// <summary>
/// Base for product list renderers, holding one PageData and a page size. Assigning data calls
/// DataChanged first, but only when the reference differs. It then stores the value and calls
/// OnData in every case; both hooks are left to subclasses.
/// </summary>
public abstract class GuiProductItemRendererBase : GuiListItemRenderer
{
    public PageData data
    {
        protected get { return m_Data; }

        set
        {
            if ((object)value != (object)m_Data)
            {
                DataChanged();
            }

            m_Data = value;
            OnData();
        }
    }
    private PageData m_Data = null;

    public int itemsPerPage
    {
        protected get { return m_ItemsPerPage; }

        set
        {
            m_ItemsPerPage = value;
        }
    }
    private int m_ItemsPerPage = 0;

    protected abstract void OnData();
    protected abstract void DataChanged();
}
